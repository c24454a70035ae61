using UnityEngine;

/// <summary>
/// Moves this object's position in a straight line onto target.position over duration seconds,
/// then keeps it there. The start is where the object is at its first Update.
/// </summary>
public class MoveTo : MonoBehaviour
{
    public Transform target;
    public float duration;

    private Vector3 startPosition;
    private float elapsed;
    private bool isStarted;

    void Update()
    {
        if (!isStarted)
        {
            startPosition = transform.position;
            isStarted = true;
        }
        elapsed += Time.deltaTime;
        if (elapsed >= duration)
        {
            transform.position = target.position;
        }
        else
        {
            // The target is read each frame, so a moving target is still reached on time.
            transform.position = startPosition + (target.position - startPosition) * (elapsed / duration);
        }
    }
}
