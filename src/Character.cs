/*
 * Drives a character between configured positions. Move records the kind of trip, starts walking
 * and hands the target to MoveScript. OnMoveDone stops the walk, plays the arrival sound, and then
 * shows the cloud or resets, based on that recorded kind. It also bursts coin particles that hide
 * themselves after two seconds.
 */
using System.Collections;
using UnityEngine;

public class Character : Reset
{
    public Animator CharacterAnimator;

    public Move MoveScript;
    public GameObject Cloud;

    public Vector3 StartPosition;
    public Vector3 NextLevelPosition;
    public Vector3 StartLevelPosition;
    public Vector3 EndPosition;
    public Transform BasketPosition;

    public float Speed = 10f;

    public ParticleSystem CoinParticles;

    public string StartMoveSound;
    public string EndMoveSound;

    /// <summary>
    /// Read by OnMoveDone, so Move must set it before the matching arrival.
    /// </summary>
    private CharacterMove MoveType;

    public void Move(CharacterMove moveType, float delay = 0f)
    {
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }

        MoveType = moveType;
        CharacterAnimator.SetBool("IsWalk", true);
        UpdateTransform();
        MoveScript.Delay = delay;
        switch (moveType)
        {
            // Start only places the character, turns walking off again and sends no move target.
            case CharacterMove.Start:
                CharacterAnimator.SetBool("IsWalk", false);
                Transform.position = StartPosition;
                break;
            // NextLevel teleports to the off-level point first and then walks to
            // StartLevelPosition.
            case CharacterMove.NextLevel:
                GameManager.Instance.PlaySound(SoundType.Farm, StartMoveSound, 3);
                Transform.position = NextLevelPosition;
                HideCloud();
                MoveScript.StartMove(StartLevelPosition);
                break;
            case CharacterMove.StartLevel:
                GameManager.Instance.PlaySound(SoundType.Farm, StartMoveSound, 3);
                MoveScript.StartMove(StartLevelPosition);
                break;
            case CharacterMove.End:
                GameManager.Instance.PlaySound(SoundType.Farm, StartMoveSound, 3);
                HideCloud();
                MoveScript.StartMove(EndPosition);
                break;
        }
    }

    public void OnMoveDone()
    {
        CharacterAnimator.SetBool("IsWalk", false);
        GameManager.Instance.PlaySound(SoundType.Farm, EndMoveSound, 3);
        
        // A recorded Start gets only the stop and the sound above.
        switch (MoveType)
        {
            case CharacterMove.NextLevel:
                ShowCloud();
                break;
            case CharacterMove.StartLevel:
                ShowCloud();
                break;
            case CharacterMove.End:
                ResetToDefault();
                break;
        }
    }

    public void DropCoins(int count)
    {
        CoinParticles.gameObject.SetActive(true);
        CoinParticles.Emit(count);
        // Each call starts its own two-second timer, so the earliest pending timer hides the
        // particles even if later coins were just emitted.
        StartCoroutine(DisableParicles());
    }

    private IEnumerator DisableParicles()
    {
        yield return new WaitForSeconds(2f);
        CoinParticles.gameObject.SetActive(false);
    }

    public void ShowCloud()
    {
        Cloud.gameObject.SetActive(true);
    }

    public void HideCloud()
    {
        Cloud.gameObject.SetActive(false);
    }
}
