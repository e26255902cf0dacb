/// <summary>
/// The stations of the builder, in the order the carry moves through them.
/// </summary>
public enum BuilderMode
{
	Paint,
	Wheel,
	Paster,
	Decorate,
	End,
}
