/// <summary>
/// Holds the achievement identifier strings as compile-time constants, so calling code refers to
/// each achievement by field name rather than repeating the raw identifier; the class has no state
/// or methods.
/// </summary>
public static class GPGSIds {
	public const string achievement_ar = "YOUR_ACHIEVEMENT_ID_AR";
	public const string achievement___25 = "YOUR_ACHIEVEMENT_ID_25";
	public const string achievement_sr = "YOUR_ACHIEVEMENT_ID_SR";
	public const string achievement__5000 = "YOUR_ACHIEVEMENT_ID_5000";
	public const string achievement___60 = "YOUR_ACHIEVEMENT_ID_60";
	public const string achievement__500 = "YOUR_ACHIEVEMENT_ID_500";
	public const string achievement__50000 = "YOUR_ACHIEVEMENT_ID_50000";
	public const string achievement___40 = "YOUR_ACHIEVEMENT_ID_40";
	public const string achievement_mg = "YOUR_ACHIEVEMENT_ID_MG";
	public const string achievement_sg = "YOUR_ACHIEVEMENT_ID_SG";
}
