using UnityEngine;

// What a train or wagon tells the level: whether it reached a destination (and the right one), and
// how long it has been derailed.
public class TrainMovement : MonoBehaviour {
	public bool is_wagon;
	public int color;
	public bool finalizado;
	public bool finalizado_ok;
	public int descarrilado;
	public float tiempo_descarrilado;
}
