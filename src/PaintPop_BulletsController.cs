/*
 * Creates maxBullet bullets as children at Start and hands them out in a ring. Returned bullets
 * are reparented to the controller and moved back to its origin.
 */
using UnityEngine;

public class PaintPop_BulletsController : MonoBehaviour {

	public static PaintPop_BulletsController Instance;

	[Header("Bullets")]
	public PaintPop_Bullet[] bullets;
	public GameObject bulletPrefab;
	public int curBulletIndex;
	public int maxBullet;

	void Awake()
	{
		Instance = this;
	}

	void Start ()
	{
		InitBullets ();
	}
	
	void InitBullets()
	{
		bullets = new PaintPop_Bullet[maxBullet];
		for(int i = 0; i < maxBullet; i ++)
		{
			bullets[i] = Instantiate(bulletPrefab, Vector3.zero, Quaternion.identity, transform).GetComponent<PaintPop_Bullet> ();
		}
	}

	public PaintPop_Bullet GetBullet()
	{
		// Increments before reading, so the first call returns index 1; with maxBullet 3 the
		// sequence is 1, 2, 0, 1. maxBullet must be at least 1 or the array read fails.
		curBulletIndex ++;
		if(curBulletIndex >= maxBullet)
		{
			curBulletIndex = 0;
		}
		return bullets [curBulletIndex];
	}

	public void DisableBullet(PaintPop_Bullet _bullet)
	{
		_bullet.transform.SetParent (transform);
		_bullet.transform.localPosition = Vector3.zero;
	}
}
