/// <summary>
/// Base of the managers hosted by CDralaviaMasterManager. The master calls OnAddManager once, then
/// OnUpdateManager and OnLateUpdateManager every frame, and OnRemoveManager at the end.
/// </summary>
public class CDralaviaManagerBase
{
    public CDralaviaManagerBase()
    {
    }

    protected virtual void OnAddManager()
    {
    }

    protected virtual void OnRemoveManager()
    {
    }

    protected virtual void OnUpdateManager(float aTimeElapsed)
    {
    }

    protected virtual void OnLateUpdateManager()
    {
    }

    // The hooks are protected, so the master reaches them through these.
    internal void AddManagerInternal()
    {
        OnAddManager();
    }

    internal void RemoveManagerInternal()
    {
        OnRemoveManager();
    }

    internal void UpdateManagerInternal(float aTimeElapsed)
    {
        OnUpdateManager(aTimeElapsed);
    }

    internal void LateUpdateManagerInternal()
    {
        OnLateUpdateManager();
    }
}
