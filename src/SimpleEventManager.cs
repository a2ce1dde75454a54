/*
 * Dispatches signals to callbacks held in one static table, keyed by signal and then by the
 * registering object's hash code.
 */
using System.Collections.Generic;

using UnityEngine;

//仿MVC扩展事件类
public class EventObject
{
	public EventSignal signal;
	public BaseObject arg;

	private EventObject ()
	{
	}

	public EventObject (EventSignal signal, BaseObject arg)
	{
		this.signal = signal;
		this.arg = arg;
	}
}

//自定义事件管理器EventManager
public class EventManager
{
	private static Dictionary<EventSignal, Dictionary<int, EventFunc>> _eventListener = new Dictionary<EventSignal, Dictionary<int, EventFunc>> ();


	public delegate void EventFunc (BaseObject arg);
		
	//注册事件机制，需要在变量定义的地方调用
	public static void RegisterEvent (System.Object obj, EventSignal signal, EventFunc func)
	{
		if (!_eventListener.ContainsKey (signal)) {
			_eventListener [signal] = new Dictionary<int, EventFunc> ();
		}

		// One callback per object per signal: registering the same object again replaces its
		// callback.
		int hashCode = obj.GetHashCode ();
		_eventListener [signal] [hashCode] = func;
	}

	//反注册事件机制如果对象消失需要调用，这样最方便把所以相关的事件都注射了
	public static void UnregisterEvent (EventSignal signal)
	{
		// Removes every listener of the signal at once.
		if (_eventListener.ContainsKey (signal)) {
			_eventListener.Remove (signal);
		}
	}

	/*
		 * 向指定signal发送消息，并且携带参数arg
		 */
	public static void SendEvent (EventSignal signal, BaseObject arg = null, bool needGameObjectActive = false)
	{

		if (_eventListener.ContainsKey (signal)) {
			Dictionary<int, EventFunc> dic = _eventListener [signal];
			foreach (KeyValuePair<int, EventFunc> item in dic) {
				if (item.Value != null) {
					// Each callback's target is taken as a MonoBehaviour; with
					// needGameObjectActive its GameObject is activated first, and only callbacks
					// whose GameObject is itself active are called.
					var obj = item.Value.Target as MonoBehaviour;
					if (needGameObjectActive) {
						obj.gameObject.SetActive (needGameObjectActive);	
					}
					if (obj.gameObject.activeSelf) {
						item.Value (arg);
					} 
				}
			}
		}
	}


}
