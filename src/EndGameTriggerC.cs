/*
 * Ends the game when any 2D collider enters this object's trigger, whatever its tag.
 */
using UnityEngine;

public class EndGameTriggerC : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        Main.Game.EndGame();
    }
}
