// The build's flags: a lite build, or a copy that is not genuine, shows ads.
public class GlobalData {
	public static bool isLite;
	public static bool notGeniune;
}
