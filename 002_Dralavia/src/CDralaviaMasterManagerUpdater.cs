using UnityEngine;

/// <summary>
/// Lives on the persistent master object and drives the managers from the engine's frame messages.
/// </summary>
public class CDralaviaMasterManagerUpdater : MonoBehaviour
{
    internal CDralaviaMasterManager Master;

    private void Update()
    {
        if (Master != null)
        {
            Master.UpdateManagers(Time.deltaTime);
        }
    }

    private void LateUpdate()
    {
        if (Master != null)
        {
            Master.LateUpdateManagers();
        }
    }
}
