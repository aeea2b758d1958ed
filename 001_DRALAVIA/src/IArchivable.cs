/// <summary>
/// An object that writes itself to, or reads itself from, a DataArchive. The same Serialize call
/// does both, so the field order is the data layout.
/// </summary>
public interface IArchivable
{
	void Serialize(DataArchive Ar);
}
