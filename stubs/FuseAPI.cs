// Stand-in for the Fuse analytics SDK: the MonoBehaviour that FuseAPI_Android (its Android
// inspector settings) extends. The game calls none of the SDK's own members.
using UnityEngine;

public class FuseAPI : MonoBehaviour
{
}
