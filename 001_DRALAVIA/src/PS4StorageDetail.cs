/// <summary>
/// The save-dialog texts a PS4 save carries, asked for through StorageInformationDelegate.
/// </summary>
public enum PS4StorageDetail
{
	Title,
	SubTitle,
	Description
}
