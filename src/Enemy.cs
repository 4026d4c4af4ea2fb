/*
 * Reacts to a click by spawning a death particle effect that is destroyed after one second, then
 * destroying or deactivating the enemy.
 */
using UnityEngine;

public class Enemy : MonoBehaviour 
{
    public Transform DeathParticles;
    public bool IsDestroyOnClick;

    public void OnClick()
    {
        if(DeathParticles)
        {
            // Figure out position
            Vector3 spawnPosition = transform.position;
            // Takes x and y from the enemy but z from the prefab.
            spawnPosition.z = DeathParticles.transform.position.z;

            // Spawn death particle
            Transform particles = Instantiate(DeathParticles, spawnPosition, Quaternion.identity);
            Destroy(particles.gameObject, 1f);

            if(IsDestroyOnClick)
                Destroy(gameObject);
            else
                gameObject.SetActive(false);
        }
    }
}
