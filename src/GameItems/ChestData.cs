using Enums;
using Objects;

namespace Braroria.GameItems
{
	/// <summary>
	/// A chest's slots; an empty slot holds an item of type Null.
	/// </summary>
	[System.Serializable]
	public class ChestData
	{
		public ItemData[] contents;
		public Index worldIndex;

		public ChestData(int size, Index worldIndex)
		{
			this.worldIndex = worldIndex;
			contents = new ItemData[size];
			for (int i = 0; i < size; i++)
				contents[i] = EmptySlot();
		}

		public static ItemData EmptySlot()
		{
			ItemData slot = new ItemData();
			slot.type = ItemType.Null;
			return slot;
		}
	}
}
