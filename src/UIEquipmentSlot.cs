using UnityEngine;

/// <summary>
/// Equipment slot script -- coupled with InvEquipment.
/// </summary>
/// In case if you haven't noticed yet, this is not exactly the cleanest piece of code, but then again I intended it to be a reference.
/// It's intentionally bulky so that you could actually see how things tie together. Feel free to clean things up and make it more elegant.
[AddComponentMenu("NGUI/Examples/UI Equipment Slot")]
public class UIEquipmentSlot : UIItemSlot
{
	public InvEquipment equipment;
	public InvBaseItem.Slot slot;

	/// <summary>
	/// With no equipment assigned the slot shows nothing, and Replace hands the offered item
	/// straight back.
	/// </summary>
	protected override InvGameItem observedItem
	{
		get
		{
			return (equipment != null) ? equipment.GetItem(slot) : null;
		}
	}

	protected override InvGameItem Replace (InvGameItem item)
	{
		return (equipment != null) ? equipment.Replace(slot, item) : item;
	}
}
