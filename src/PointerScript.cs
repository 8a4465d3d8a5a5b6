using UnityEngine;

/// <summary>
/// Its methods do nothing, so showPointer has no effect.
/// </summary>
public class PointerScript : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void showPointer(Vector3 position, Vector3 velocity)
    {

    }
}
