/*
 * Trigger handler on a racing vehicle. Entering a station's pickup trigger collects its
 * passengers. Crossing the finish line finishes the race, and when the Player wins it pays the
 * level reward and unlocks the next level. Both are ignored while Statistics reports wrong-way
 * driving.
 */
using UnityEngine;
using RGSK;
using UnityEngine.UI;

public class PickPassengers : MonoBehaviour
{
    public int numberOfPassengersPicked;

    // Start is called before the first frame update
    void Start()
    {
        numberOfPassengersPicked = 0;
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag.Equals("PickPassenger") && !GetComponent<Statistics>().goingWrongway)
        {
            // The station's PickPassengers disables this trigger, so the same station cannot be
            // counted twice.
            BusStation station = col.gameObject.GetComponentInParent<BusStation>();
            station.PickPassengers();

            numberOfPassengersPicked += station.numOfPassengers;
        }

        if (col.gameObject.tag.Equals("FinishLine") && !GetComponent<Statistics>().goingWrongway)
        {
            if (GetComponent<ProgressTracker>().raceCompletion > 0 && gameObject.tag.Equals("Player"))
            {
                if (GetComponent<Statistics>().rank == 1)
                {
                    // Only a status of exactly "Locked" is replaced. A level beyond the seeded
                    // range has no key, reads as "", and stays unwritten.
                    if (PlayerPrefsManager.GetInstance.GetLevelUnlockStatus(LevelsManager.currentLevel + 1) == "Locked")
                    {
                        PlayerPrefsManager.GetInstance.SetLevelUnlockStatus(LevelsManager.currentLevel + 1, "Unlocked");
                    }

                    if (LevelsManager.currentLevel == LevelsManager.totalLevels)
                    {
                        RaceUI.instance.nextBtn.SetActive(false);
                    }

                    else
                    {
                        RaceUI.instance.nextBtn.SetActive(true);
                    }

                    int cash = PlayerPrefsManager.GetInstance.GetCash();
                    cash += GameManager.levelCash;
                    PlayerPrefsManager.GetInstance.SetCash(cash);
                }

                else
                {
                    RaceUI.instance.nextBtn.SetActive(false);
                }
            }

            // Runs for any object reaching the line the right way, whatever its rank, tag or
            // completion.
            GetComponent<Statistics>().FinishRace();
        }


    }

}
