/*
 * Builds picture file paths under the app's persistent data folder; for example, id "7" gives
 * ".../word/picture_7.png".
 */
using UnityEngine;
using System.IO;

/// <summary>
/// 常量定义
/// </summary>
public class ConstValue {

	#region Path

	public static string COPYBOOKPRACTICE_PATH = Application.persistentDataPath + "/word/";

	public static string GetPicturePathById(string id) {
		return COPYBOOKPRACTICE_PATH + "picture_" + id + ".png";
	}

	#endregion
}
