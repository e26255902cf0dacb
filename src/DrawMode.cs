/// <summary>
/// How AreaPaint paints: the brushes, sticker stamping, or not at all.
/// </summary>
public enum DrawMode
{
	Pencil,
	Brush,
	Spray,
	Scatter,
	Paster,
	Stop,
}
