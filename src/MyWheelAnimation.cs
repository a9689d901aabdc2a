/*
 * Animates a Ferris wheel. Start clones OriginalCar CarNum times as children. Each frame, every
 * car is placed evenly on a circle around OrignalPoint, and RotateParts turns by RotateSpeed
 * degrees per second. Car angles come from absolute Time.time, and the circle's radius scales with
 * this object's local x scale.
 */
using UnityEngine;

public class MyWheelAnimation : MonoBehaviour {

	public float RotateSpeed;
	public GameObject OrignalPoint;
	public GameObject OriginalCar;
	public GameObject RotateParts;

	public int CarNum;

	public float Radius;

	GameObject[] Cars;

	// Use this for initialization
	void Start () {
		Cars = new GameObject[CarNum];

		for (int i = 0; i < CarNum; i++) {
			Cars [i] = Instantiate (OriginalCar);
			Cars [i].transform.parent = this.gameObject.transform;
		}
	}
	
	// Update is called once per frame
	void Update () {
		SetCarsPosByTime ();
		RotatePartsHandle ();
	}

	void RotatePartsHandle()
	{
		RotateParts.transform.Rotate (new Vector3 (0, 0, RotateSpeed * Time.deltaTime));
	}

	void SetCarsPosByTime()
	{
		var firstpos = OrignalPoint.transform.position;
		var currentRotate = (RotateSpeed *Time.time) % 360f;

		for (int i = 0; i < Cars.Length; i++) {

			var car = Cars [i];
			// For example, 8 cars sit 45 degrees apart; at RotateSpeed 10 and time 5, car 1 is at
			// 45 + 50 = 95 degrees.
			var angle = (i * (360f / Cars.Length)) + currentRotate;
			var direction = GetVectorByAngle (angle);
			car.transform.position = firstpos + Radius * this.gameObject.transform.localScale.x * direction;
		}
	}

	Vector3 GetVectorByAngle(float angle)
	{
		angle = angle * Mathf.PI / 180f;
		return new Vector3(1*Mathf.Cos(angle),1*Mathf.Sin(angle));
	}
}
