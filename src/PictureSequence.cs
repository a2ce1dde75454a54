using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 序列帧动画: 在本物体的Image上循环播放图片
/// </summary>
public class PictureSequence : MonoBehaviour
{
    [SerializeField]
    private List<Sprite> spriteList = new List<Sprite>();

    [SerializeField]
    private float frameTime = 0.1f;

    private bool _isPlaying;
    private float _frameElapsed;
    private int _frameIndex;
    private int _firstIndex;

    // Update runs on the frame clock, so hiding the object pauses the animation instead of ending it.
    void Update()
    {
        if (!_isPlaying || spriteList.Count == 0)
            return;
        _frameElapsed += Time.deltaTime;
        if (_frameElapsed >= frameTime)
        {
            _frameElapsed -= frameTime;
            ShowFrame((_frameIndex + 1) % spriteList.Count);
        }
    }

    /// <summary>
    /// Puts sprite at index in a list of count frames; frame first is shown until the animation plays.
    /// </summary>
    public void SetImageList(Sprite sprite, int index, int count, int first)
    {
        if (spriteList.Count != count)
        {
            spriteList = new List<Sprite>(new Sprite[count]);
        }
        spriteList[index] = sprite;
        _firstIndex = first;
        if (index == first && !_isPlaying)
        {
            ShowFrame(first);
        }
    }

    public void StartPlayAnimation()
    {
        _isPlaying = true;
        _frameElapsed = 0f;
        ShowFrame(_firstIndex);
    }

    public void Reset()
    {
        _isPlaying = false;
        ShowFrame(_firstIndex);
    }

    private void ShowFrame(int index)
    {
        _frameIndex = index;
        if (index < spriteList.Count)
        {
            GetComponent<Image>().sprite = spriteList[index];
        }
    }
}
