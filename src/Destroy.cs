/*
 * Counts progress calls and, once the count reaches DestroyOnProgress, spawns the optional
 * particle effect and then either deactivates or destroys the object.
 */
using UnityEngine;

public class Destroy : MonoBehaviour
{
    public float OffsetZ = -3f;
    
    public Transform DestroyParticles;

    private int _progress = 0;

    public bool IsDisable = false;

    public int DestroyOnProgress = 0;

    public void UpdateProgress()
    {
        _progress++;
        
        // With DestroyOnProgress at 0 or 1, the first call already triggers.
        if (_progress >= DestroyOnProgress)
        {
            DestroyObject();
        }
    }
    
    public void DestroyObject()
    {
        if (DestroyParticles)
        {
            var position = transform.position;
            // Particles are placed at the fixed depth OffsetZ rather than the object's own z.
            position.z = OffsetZ;
            var particles = Instantiate(DestroyParticles, position, Quaternion.identity);
            // The spawned particles are removed one second later.
            Destroy(particles.gameObject, 1f);
        }

        if (IsDisable)
        {
            gameObject.SetActive(false);
            
            return;
        }

        Destroy(gameObject);
    }
}
