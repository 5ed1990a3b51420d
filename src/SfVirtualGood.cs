using UnityEngine;

/// <summary>
/// A virtual good, child of Sparrow, found by its id.
/// </summary>
public class SfVirtualGood : MonoBehaviour
{
	public string _id;
}
