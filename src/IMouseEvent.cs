/*
 * Contract with an IsWait flag, a direct Invoke and an IEnumerator WaitInvoke.
 */
using System.Collections;

public interface IMouseEvent
{
    bool IsWait { get; }

    IEnumerator WaitInvoke();

    void Invoke();
}
