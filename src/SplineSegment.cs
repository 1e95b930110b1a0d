/// <summary>
/// One piece of the avatar's path on the map, between two path points. The percentages place it
/// on the whole path (0..1); Distortion is the mean piece length divided by this piece's length.
/// </summary>
public class SplineSegment {
	public float Length { get; set; }
	public float StartPercentage { get; set; }
	public float EndPercentage { get; set; }
	public float Distortion { get; set; }
}
