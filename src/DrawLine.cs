/*
 * Lets the pointer draw coloured strokes inside a square area. While writing is enabled, each
 * mouse press clones the template object `tf` as a child with its own LineRenderer. Each frame the
 * button stays held adds the pointer's world position as a new vertex to that stroke. Because
 * every stroke is a child of this object, the clear methods and HasWriteSomething work on the
 * child list.
 */
using UnityEngine;

public class DrawLine : MonoBehaviour
{
    GameObject clone;
    LineRenderer line;
    int index;
    public GameObject tf;

    private Color _selectColor;
    private bool _canWrite;

    /// <summary>
    /// Half-width of the drawing square in world units: only points with x and y both inside [-4.3,
    /// 4.3] are added.
    /// </summary>
    float distance = 4.3f;

    void Update()
    {
        if (_canWrite)
        {
            // The z of 15 is how far in front of the camera the screen point is projected.
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 15));
            if (mousePos.x >= -distance && mousePos.x <= distance && mousePos.y >= -distance && mousePos.y <= distance)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    clone = Instantiate(tf, tf.transform.position, transform.rotation, gameObject.transform);
                    line = clone.GetComponent<LineRenderer>();
                    line.material.color = _selectColor;
                    line.startColor = _selectColor;
                    line.endColor = _selectColor;
                    line.startWidth = 0.2f;
                    line.endWidth = 0.2f;
                    index = 0;
                }
                // On the press frame this branch also runs, so a new stroke gets its first vertex
                // in the same frame.
                if (Input.GetMouseButton(0) && line != null)
                {
                    // The vertex count grows by one per held frame: after three frames
                    // positionCount is 3, with vertices 0 to 2 set.
                    index++;
                    line.positionCount = index;
                    line.SetPosition(index - 1, mousePos);
                }
            }
        }
    }

    public void SetCanWrite(bool canWrite)
    {
        _canWrite = canWrite;
    }

    public void SetColor(Color color)
    {
        _selectColor = color;
    }

    public void SetErase()
    {
        _selectColor = new Color(0, 0, 0, 0);
    }

    public bool HasWriteSomething()
    {
        // Returns false whenever writing is disabled, even if strokes exist.
        if (_canWrite)
            return gameObject.transform.childCount > 0;
        else
            return false;
    }

    public void ClearLine()
    {
        int count = gameObject.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            Transform childTrans = gameObject.transform.GetChild(i);
            if (childTrans != null)
            {
                // Destroy is deferred to the end of the frame, so children stay in place and
                // GetChild(i) over the count captured above reaches each one.
                Destroy(childTrans.GetComponent<LineRenderer>().material);
                Destroy(childTrans.gameObject);
            }
        }
    }

    public void ClearPrevLine()
    {
        if (gameObject.transform.childCount > 0)
        {
            // Strokes are appended by Instantiate, so the last child is the most recent stroke.
            int lastIndex = gameObject.transform.childCount - 1;
            Transform childTrans = gameObject.transform.GetChild(lastIndex);
            if (childTrans != null)
            {
                Destroy(childTrans.GetComponent<LineRenderer>().material);
                Destroy(childTrans.gameObject);
            }
        }
    }
}
