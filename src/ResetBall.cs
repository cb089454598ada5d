/*
 * Sends a ball that leaves this trigger back to the top at y 750, keeping its x, and moves it to
 * the layer named "null".
 */
using UnityEngine;

public class ResetBall : MonoBehaviour
{
    private void OnTriggerExit2D(Collider2D collision)
    {
       
        if(collision.tag == "Ball")
        {
            collision.transform.localPosition = new Vector3(collision.transform.localPosition.x, 750);
            collision.gameObject.layer = LayerMask.NameToLayer("null");
            // While the mouse is held, the ball keeps its horizontal speed and gets a downward
            // speed between 0.2 and 0.3.
            if (ViewBase<FighterGameView>.Instance.m_isMouseDown)
            {
                collision.GetComponent<Rigidbody2D>().velocity = new Vector2(collision.GetComponent<Rigidbody2D>().velocity.x, Random.Range(-0.2f,-0.3f));
            }
        }
    }
}
