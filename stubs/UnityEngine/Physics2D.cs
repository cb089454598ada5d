// Stand-in for the Unity engine, not the engine: 2D physics components. Nothing moves or collides by itself.
namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Static = 2 }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public RigidbodyType2D bodyType { get; set; }
    }

    public class Collider2D : Behaviour { }

    // What OnCollisionEnter2D receives; the host makes one with the other object's collider.
    public class Collision2D
    {
        public Collision2D(Collider2D other) { collider = other; }
        public Collider2D collider { get; }
        public Transform transform { get { return collider.transform; } }
    }
}
