using UnityEngine;

public class Enemy : MonoBehaviour 
{
    public Transform DeathParticles;
    public bool IsDestroyOnClick;

    public void OnClick()
    {
        // With no DeathParticles assigned, a click leaves the enemy untouched.
        if(DeathParticles)
        {
            // Figure out position
            Vector3 SpawnPosition = transform.position;
            // Keep the prefab's own depth so the particles draw at their authored z, not the
            // enemy's.
            SpawnPosition.z = DeathParticles.transform.position.z;

            // Spawn death particle
            {
                Transform DeathParticles = Instantiate(this.DeathParticles, SpawnPosition, Quaternion.identity);
                Destroy(DeathParticles.gameObject, 1f);

                // If IsDestroyOnClick then 
                if(IsDestroyOnClick)
                    Destroy(gameObject);
                else
                    gameObject.SetActive(false);
            }
        }
    }
}
