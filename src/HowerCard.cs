using UnityEngine;

/// <summary>
/// Per-frame hook with an empty body.
/// </summary>
public class HowerCard : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        
    }

}
