/*
 * Dock building that records its position on Awake, derives a randomly offset mooring point from
 * it, and switches between intact and destroyed visuals.
 */
using ProtoBuf;
using UnityEngine;

[ProtoContract(AsReferenceDefault = true)]
public class HarbourBuilding : MonoBehaviour
{
	private void Awake()
	{
		this.myPosition = base.transform.position;
	}

	public void SetOffSetPos()
	{
		// Adds a random value from offset to z only, so Awake must have run first.
		this.offsetPosition = new Vector3(this.myPosition.x, this.myPosition.y, this.myPosition.z + this.offset.RandomValue());
	}

	public void SetUsable(bool usable = true)
	{
		this.usableBuilding.SetActive(usable);
		destroyedBuilding.SetActive(!usable);
	}

	[ProtoMember(1)]
	public Tile tile;

	public Vector3 myPosition;
	public Vector3 offsetPosition;

	public bool hasWharf;

	[SerializeField]
	private GameObject usableBuilding;
	[SerializeField]
	private GameObject destroyedBuilding;

	public MinMaxFloat offset;
}
