/*
 * Calls onLinkDetached with the link's index on every frame the left mouse button is held within
 * 0.5 world units of the link, comparing x and y only.
 */
using UnityEngine;

public class RopeLink : MonoBehaviour
{
    public delegate void OnLinkDetached(int linkIndex);
    
    public OnLinkDetached onLinkDetached;
    public int index;

	private void Update()
    {
        if (Input.GetMouseButton(0))
        {
            var mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            var distance = Vector2.Distance(transform.position, mousePosition);
            if (distance <= 0.5f)
            {
                if (onLinkDetached != null)
                {
                    onLinkDetached(index);
                }
            }
        }
    }
}
