/*
 * Destroys its GameObject once the attached ParticleSystem's duration has passed, counted from
 * Start.
 */
using UnityEngine;

public class DestroyParticles : MonoBehaviour {
	void Start () {
        Destroy(this.gameObject, this.GetComponent<ParticleSystem>().duration);
	}
}
