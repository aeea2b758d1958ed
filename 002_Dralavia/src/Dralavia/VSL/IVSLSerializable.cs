namespace Dralavia.VSL
{
    /// <summary>
    /// Savegame store of one node: values by key, written with Set and read back with the typed
    /// getters (a value written as text is parsed, e.g. a bool written as "True").
    /// </summary>
    public interface IVSLSerializable
    {
        void Set(string key, string value);

        void Set(string key, int value);

        bool GetBool(string key);

        int GetInt(string key);

        float GetFloat(string key);
    }
}
