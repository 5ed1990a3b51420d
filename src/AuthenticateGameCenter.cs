/*
 * Unity component whose only state is one public integer, defaulting to zero.
 */
using UnityEngine;

public class AuthenticateGameCenter : MonoBehaviour
{

    public int _leaderboardIndex = 0;

}
