/*
 * Finds the transform of the 2D collider under the mouse pointer, or null if there is none, by
 * casting a zero-length ray at the pointer's world position.
 */
using UnityEngine;

namespace MyTool
{
    public class RayCaster
    {

        public static Transform CheckClickCollider()
        {
            RaycastHit2D hit;
            Vector3 MousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            hit = Physics2D.Raycast(MousePosition, Vector2.zero);
            if (hit.collider != null)
            {
                return hit.collider.gameObject.transform;
            }
            else
            {
                return null;
            }
            
        }


    }
}
