using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace HUD
{
	/// <summary>
	/// The heading above a group's slot rows.
	/// </summary>
	public class InventoryGroupHeading : MonoBehaviour
	{
		public List<GameObject> linkedItemRows = new List<GameObject>();
		public Text headingLabel;
		public Image icon;

		/// <summary>
		/// Shows the rows under this heading at once.
		/// </summary>
		public void ExpandNow()
		{
			for (int i = 0; i < linkedItemRows.Count; i++)
			{
				if (linkedItemRows[i] != null)
					linkedItemRows[i].SetActive(true);
			}
		}
	}
}
