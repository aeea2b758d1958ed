/// <summary>
/// How a CCamera2D uses its arena: a vertical camera shows the full arena width and scrolls up
/// and down.
/// </summary>
public enum CameraType
{
	Vertical
}
