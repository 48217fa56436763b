/*
 * Keeps a yes/no dialog as a static singleton that hides itself at startup; pressing No closes it
 * again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ConfirmationManager : MonoBehaviour
{
    public static ConfirmationManager instance;

    public Button btnNO, btnYES;

    public Text txtTitle, txtMSG;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void btnNoPressed()
    {
        // Dropping Yes listeners keeps an abandoned action from firing on a later Yes.
        btnYES.onClick.RemoveAllListeners();

        gameObject.SetActive(false);
    }
}
