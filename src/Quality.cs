/// <summary>
/// Graphics quality levels, numbered as the project's quality settings (0 is the lowest).
/// </summary>
public enum Quality {
	Low = 0,
	Medium = 1,
	High = 2
}
