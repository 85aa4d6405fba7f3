/*
 * Runs the title menu: starting the game, quitting, and opening or closing the options panel, with
 * keyboard or controller focus kept on a button. The controller back action closes the options
 * panel through the same Options toggle. Starting the game stops the music and fades a full-screen
 * image to opaque, then loads the next scene in build order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using UnityEngine.InputSystem;

public class StartScreen : MonoBehaviour
{
    private InputSystem_Actions inputActions;
    
    private InputAction back;
    
    [SerializeField] Image loadingScreen;
    [SerializeField] private GameObject backButton;
    [SerializeField] private GameObject playButton;
    [SerializeField] private GameObject optionsMenu;

    bool optionsOpen;

    void Awake()
    {
        inputActions = new InputSystem_Actions();
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps the handler from being attached twice
    /// when the object is re-enabled.
    /// </summary>
    void OnEnable()
    {
        back = inputActions.Player.ControllerBack;
        
        back.Enable();
        
        back.performed += ControllerBack;
    }

    void OnDisable()
    {
        back?.Disable();
        
        back.performed -= ControllerBack;
    }
    
    private void ControllerBack(InputAction.CallbackContext context)
    {
        if (optionsOpen) {
            Options();
        }
    }

    public void StartGame()
    {
        loadingScreen.enabled = true;

        MusicManager.MenuSFX(true);
        MusicManager.SwitchToMusic("Stop");

        StartCoroutine(FadeOut());
    }

    public void Quit()
    {
        MusicManager.MenuSFX(true);

        Application.Quit();
    }

    /// <summary>
    /// Opens and closes the panel alike. Each call flips optionsOpen and moves focus to the button
    /// that matches the new state.
    /// </summary>
    public void Options()
    {
        optionsOpen = !optionsOpen;

        MusicManager.MenuSFX(true);

        optionsMenu.SetActive(optionsOpen);
        
        if (optionsOpen)
        {
            StartCoroutine(SelectButton(backButton));
        }
        else
        {
            StartCoroutine(SelectButton(playButton));
        }
    }

    /// <summary>
    /// Waits one frame so the panel's activation takes effect. It then clears the selection and
    /// sets it again so the button is freshly selected.
    /// </summary>
    private IEnumerator SelectButton(GameObject button)
    {
        yield return null;
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(button);
    }
    
    private IEnumerator FadeOut()
    {
        float duration = 1f;
        float elapsedTime = 0f;
        
        Color color = loadingScreen.color;
        color.a = 0f;
        loadingScreen.color = color;

        // Uses Time.deltaTime, so the alpha tracks elapsed time, such as 0.5 after half a second.
        // The fade stalls while the time scale is zero.
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;

            color.a = Mathf.Lerp(0f, 1f, elapsedTime / duration);
            loadingScreen.color = color;

            yield return null;
        }
        
        color.a = 1f;
        loadingScreen.color = color;

        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }
    
    void Update()
    {
        // Restores focus whenever nothing is selected, such as after a mouse click on empty space,
        // so a controller can always navigate.
        if (EventSystem.current.currentSelectedGameObject == null)
        {
            if (optionsOpen)
            {
                EventSystem.current.SetSelectedGameObject(backButton);
            }
            else
            {
                EventSystem.current.SetSelectedGameObject(playButton);
            }
        }
    }
}
