using UnityEngine;

/// <summary>
/// A lightning line that BlockManager pools (a disabled line is free for reuse). While enabled it
/// follows its control points each frame: the curve runs from the first point to the last, bent
/// by the ones between (a Bezier curve), split into BLLGDCPOAIH segments whose inner points stray
/// sideways at random by up to NPIJMLNJFEE percent of the line's length, drawn in HPDBIJHOPOF.
/// </summary>
public class ElectricLine : MonoBehaviour
{
	public Transform[] IPLJDNAPJDP;
	public float NPIJMLNJFEE = 2f;
	public float BLLGDCPOAIH = 15f;
	public Color HPDBIJHOPOF = Color.white;

	// the bolt's points this frame
	public Vector3[] Points;

	Vector3[] work;

	void LateUpdate()
	{
		if (IPLJDNAPJDP == null || IPLJDNAPJDP.Length == 0)
			return;

		int segments = Mathf.Max(1, Mathf.RoundToInt(BLLGDCPOAIH));
		if (Points == null || Points.Length != segments + 1)
			Points = new Vector3[segments + 1];

		Vector3 start = IPLJDNAPJDP[0].position;
		Vector3 end = IPLJDNAPJDP[IPLJDNAPJDP.Length - 1].position;
		float amplitude = Vector3.Distance(start, end) * NPIJMLNJFEE * 0.01f;
		for (int i = 0; i <= segments; i++) {
			Points[i] = CurvePoint((float)i / segments);
			if (i > 0 && i < segments)
				Points[i] += new Vector3(Random.Range(-amplitude, amplitude), Random.Range(-amplitude, amplitude), Random.Range(-amplitude, amplitude));
		}
	}

	Vector3 CurvePoint(float t)
	{
		int count = IPLJDNAPJDP.Length;
		if (work == null || work.Length != count)
			work = new Vector3[count];
		for (int i = 0; i < count; i++)
			work[i] = IPLJDNAPJDP[i].position;
		for (int k = count - 1; k > 0; k--)
			for (int i = 0; i < k; i++)
				work[i] = Vector3.Lerp(work[i], work[i + 1], t);
		return work[0];
	}
}
