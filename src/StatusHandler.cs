/*
 * Reads SocketManager.dataType once when the object starts and switches on the title and
 * child-holder objects that share an index in the two arrays, choosing a fixed set of indexes per
 * data type. The code only activates objects and never deactivates any, so objects not named for
 * the current type keep whatever state the scene gave them. An unmatched type activates nothing.
 */
using UnityEngine;

public class StatusHandler : MonoBehaviour
{
    /// <summary>
    /// Paired with childHolders by index. Both arrays need at least 13 elements whenever the ISV5
    /// case can run, because it reaches index 12; shorter arrays throw IndexOutOfRangeException.
    /// </summary>
    public GameObject[] titles;
    public GameObject[] childHolders;
    // Use this for initialization
    void Start()
    {
        // SocketManager.dataType must already hold its value before Start runs, since the choice
        // is made only once here.
        switch (SocketManager.dataType)
        {
            // Activates indexes 0 to 4 and 8.
            case SocketManager.SOLAR_TYPE_5000WS_ISV1:
                titles[0].SetActive(true);
                childHolders[0].SetActive(true);

                titles[1].SetActive(true);
                childHolders[1].SetActive(true);

                titles[2].SetActive(true);
                childHolders[2].SetActive(true);

                titles[3].SetActive(true);
                childHolders[3].SetActive(true);

                titles[4].SetActive(true);
                childHolders[4].SetActive(true);

                titles[8].SetActive(true);
                childHolders[8].SetActive(true);
                break;

            // ISV2 and ISV3 fall through to one shared layout: indexes 0 to 3 and 5 to 7.
            case SocketManager.SOLAR_TYPE_12000TL_ISV2:
            case SocketManager.SOLAR_TYPE_12000TL_ISV3:
                titles[0].SetActive(true);
                childHolders[0].SetActive(true);

                titles[1].SetActive(true);
                childHolders[1].SetActive(true);

                titles[2].SetActive(true);
                childHolders[2].SetActive(true);

                titles[3].SetActive(true);
                childHolders[3].SetActive(true);

                titles[5].SetActive(true);
                childHolders[5].SetActive(true);

                titles[6].SetActive(true);
                childHolders[6].SetActive(true);

                titles[7].SetActive(true);
                childHolders[7].SetActive(true);

                break;

            // Same set as ISV1 except index 1, which stays untouched.
            case SocketManager.SOLAR_TYPE_3500WS1K_ISV4:
                titles[0].SetActive(true);
                childHolders[0].SetActive(true);


                titles[2].SetActive(true);
                childHolders[2].SetActive(true);

                titles[3].SetActive(true);
                childHolders[3].SetActive(true);

                titles[4].SetActive(true);
                childHolders[4].SetActive(true);

                titles[8].SetActive(true);
                childHolders[8].SetActive(true);
                break;

            // Activates indexes 0 to 3 and 8 to 12.
            case SocketManager.SOLAR_TYPE_8000WS1K_ISV5:
            titles[0].SetActive(true);
            childHolders[0].SetActive(true);

            titles[1].SetActive(true);
            childHolders[1].SetActive(true);

            titles[2].SetActive(true);
            childHolders[2].SetActive(true);

            titles[3].SetActive(true);
            childHolders[3].SetActive(true);

            titles[8].SetActive(true);
            childHolders[8].SetActive(true);

            titles[9].SetActive(true);
            childHolders[9].SetActive(true);

            titles[10].SetActive(true);
            childHolders[10].SetActive(true);

            titles[11].SetActive(true);
            childHolders[11].SetActive(true);

            titles[12].SetActive(true);
            childHolders[12].SetActive(true);
                break;

            default:
                break;
        }
    }
    // Update is called once per frame
    void Update()
    {

    }
}
