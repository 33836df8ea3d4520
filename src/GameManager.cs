/*
 * Runs a four-player round loop: each frame Update watches playersAlive, which PlayerController
 * lowers through PlayerKilled, and once one or none remain it starts a two-second delayed
 * EndRound. EndRound credits the surviving player's win and shows a banner, then either ends the
 * game when someone reaches three wins or calls StartRound to revive and reposition every tagged
 * player. The gate flag ties Update to StartRound so that only one delayed end runs per round.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public GameObject gameOverPanel;
    public GameObject roundOverTextObj;

    public int roundNumber = 0;
    public int playersAlive = 4;
    public Text p1Score;
    public Text p2Score;
    public Text p3Score;
    public Text p4Score;

    public int p1Wins;
    public int p2Wins;
    public int p3Wins;
    public int p4Wins;

    /// <summary>
    /// Indexed by player number minus one in both the round banner and the game over text, so
    /// player numbers must be 1 to 4.
    /// </summary>
    string[] characterNames = new string[] { "The Jock", "Mike Wave", "Mr Handyman", "Waif"};

    public bool showingEndRoundText;

    bool gate;
    
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
     
        // gate stops the delayed round end from starting again each frame while playersAlive stays
        // at 1 or less during the two-second wait. StartRound clears it.
        if(playersAlive <= 1 && !showingEndRoundText)
        {
            // The last players fell in the same frame: the round ends with no winner.
            if (playersAlive == 0 && !gate)
            {
                gate = true;

                StartCoroutine(EndRoundTimed(0));
            }
            // With one player left, the winner is found by scanning for the Player-tagged object
            // whose dead flag is still false; each of these objects needs a PlayerController.
            GameObject[] go = GameObject.FindGameObjectsWithTag("Player");
            foreach (GameObject g in go)
            {
                if (!g.GetComponent<PlayerController>().dead && !gate)
                {
                    gate = true;

                    StartCoroutine(EndRoundTimed(g.GetComponent<PlayerController>().playerNumber));
                }
            }
        }



    }

    /// <summary>
    /// The winner is fixed before the wait, so if the last survivor lands on the ground during
    /// these two seconds, the round is still credited to them.
    /// </summary>
    IEnumerator EndRoundTimed(int winningPlayer)
    {
        yield return new WaitForSeconds(2);
        EndRound(winningPlayer);
    }

    /// <summary>
    /// Called by PlayerController once per death; its dead flag stops repeat calls within a round.
    /// </summary>
    public void PlayerKilled()
    {
        this.playersAlive--;
    }

    /// <summary>
    /// Resets the count to four whatever number of Player objects is found, and puts each player
    /// back at the startPos recorded in its own Start.
    /// </summary>
    void StartRound()
    {
        this.playersAlive = 4;
        roundNumber++;
        GameObject[] go = GameObject.FindGameObjectsWithTag("Player");
        gate = false;
        foreach (GameObject g in go)
        {
            g.GetComponent<PlayerController>().dead = false;
            g.GetComponent<Animator>().SetBool("Dead", false);
            g.transform.position = g.GetComponent<PlayerController>().startPos;
        }
    }



    /// <summary>
    /// A number outside 1 to 4, such as the 0 sent when nobody survived, skips scoring and the
    /// banner but still checks for a winner and starts the next round.
    /// </summary>
    void EndRound(int playerNumber)
    {
        if (playerNumber == 1)
        {
            p1Wins++;
            p1Score.text = "Score: " + p1Wins.ToString();
            EnableEndRoundText(1);
        }
        else if (playerNumber == 2)
        {
            p2Wins++;
            p2Score.text = "Score: " + p2Wins.ToString();
            EnableEndRoundText(2);
        }
        else if (playerNumber == 3)
        {
            p3Wins++;
            p3Score.text = "Score: " + p3Wins.ToString();
            EnableEndRoundText(3);
        }
        else if (playerNumber == 4)
        {
            p4Wins++;
            p4Score.text = "Score: " + p4Wins.ToString();
            EnableEndRoundText(4);
        }

        int winning = 0;

        if (CheckForWinner(out winning))
        {
            EndGame(winning);
        }
        else
        {
            StartRound();
        }
    }

    void EnableEndRoundText(int roundVictor)
    {
        roundOverTextObj.SetActive(true);

        string text = characterNames[roundVictor-1] + " Wins!";

        roundOverTextObj.GetComponent<Text>().text = text;

        // Hides the banner three seconds later through DisableRoundText, which is called by name.
        Invoke("DisableRoundText", 3f);
    }

    void DisableRoundText()
    {
        roundOverTextObj.SetActive(false);
    }

    /// <summary>
    /// Uses strict greater-than, so on a tie the lower player number keeps the lead: wins of 2, 3,
    /// 1, 3 give winn 2. The game ends only when the top score is exactly 3; each round adds at
    /// most one win and this runs after every round, so the first player to reach three is caught.
    /// </summary>
    bool CheckForWinner(out int winningPlayer)
    {
        int winn = 0;
        int highestScore = 0;
        if (p1Wins > highestScore)
        {
            highestScore = p1Wins;
            winn = 1;
        }
        if (p2Wins > highestScore)
        {
            highestScore = p2Wins;
            winn = 2;
        }
        if (p3Wins > highestScore)
        {
            highestScore = p3Wins;
            winn = 3;
        }
        if (p4Wins > highestScore)
        {
            highestScore = p4Wins;
            winn = 4;
        }

        if (highestScore == 3)
        {
            winningPlayer = winn;
            return true;
        }

        winningPlayer = 0;
        return false;
    }

    void EndGame(int winningPlayer)
    {
        // Game Over
        gameOverPanel.SetActive(true);
        // Any child Text holding the [X] placeholder gets the winner's character name in its
        // place.
        Text[] texts = gameOverPanel.GetComponentsInChildren<Text>();

        foreach (Text text in texts)
        {
            if (text.text.Contains("[X]"))
            {
                text.text = text.text.Replace("[X]", characterNames[winningPlayer - 1]);
            }

        }

        // Freezes time-scaled movement. RestartLevel and ReturnToMainMenu set it back to 1 before loading.
        Time.timeScale = 0f;
    }

    public void RestartLevel()
    {
        Time.timeScale = 1f;
        SceneManager.LoadScene(1);
    }

    public void ReturnToMainMenu()
    {
        Time.timeScale = 1f;
        SceneManager.LoadScene(0);
    }
}
