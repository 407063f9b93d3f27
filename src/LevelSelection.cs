// The level table, by world and level - 1: LevelIntros 2 or 3 marks a level with a final scene,
// LevelNumbers the scene's number, LevelPath the world's scene prefix (world1_01, world1_02...).
public class LevelSelection {
	public static int[][] LevelIntros = { new int[] { 0, 0, 2 } };
	public static int[][] LevelNumbers = { new int[] { 1, 2, 3 } };
	public static string[] LevelPath = { "world1_" };
}
