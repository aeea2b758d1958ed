/// <summary>
/// Supplies one save-dialog text for the save being written; Data is the byte array handed to
/// SaveData.
/// </summary>
public delegate string StorageInformationDelegate(string SaveName, int UserIndex, PS4StorageDetail Detail, byte[] Data);
