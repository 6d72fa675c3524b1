// Stand-in for the racing kit (namespace RGSK): it neither drives nor ranks cars. Its fields are what a race
// reports; here the console host's `set` command or a test sets them.
using UnityEngine;

namespace RGSK
{
    public class RaceManager : MonoBehaviour
    {
        public bool raceStarted;

        public enum RaceType { Circuit, Sprint, TimeTrial }
    }

    public class OpponentControl : MonoBehaviour
    {
        public enum AiDifficulty { Easy, Medium, Hard }
    }

    public class Statistics : MonoBehaviour
    {
        public int rank;
        public bool finishedRace, goingWrongway;

        public void FinishRace()
        {
            finishedRace = true;
            Engine.Log.WriteLine($"[Race] {gameObject.name} finished the race");
        }
    }

    public class ProgressTracker : MonoBehaviour
    {
        public float raceCompletion;
    }

    public class RaceUI : MonoBehaviour
    {
        public static RaceUI instance;
        public GameObject nextBtn;

        void Awake()
        {
            instance = this;
        }
    }
}
