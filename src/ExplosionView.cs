/*
 * Resets any Ball that enters this trigger to number 1 and makes it refresh.
 */
using UnityEngine;
using DG.Tweening;

public class ExplosionView : MonoBehaviour {

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Ball")
        {
            collision.GetComponent<Ball>().m_Num=1;
            collision.GetComponent<Ball>().Refresh();
        }
    }
}
