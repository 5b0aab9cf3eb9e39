/*
 * Spins its object every frame by a per-axis angle rate scaled by frame time.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
	[SerializeField] private Vector3 _rotationSpeed;

	void Update()
    {
        transform.Rotate( _rotationSpeed * Time.deltaTime );
    }
}
