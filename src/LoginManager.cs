/*
 * Handles sign-in against the REST service and remembers credentials in PlayerPrefs. On Start a
 * remembered user is logged in automatically; otherwise the login button submits the input fields.
 * A successful token request fetches the account list and fills the player dropdown. It then
 * either loads the stored player's save and opens the main menu, or shows the settings panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Omega.Rest;
using Omega.Rest.RestUtil;
using TMPro;
using Newtonsoft.Json;

public class LoginManager : MonoBehaviour
{
    [SerializeField] private TMP_InputField usernameInput;
    [SerializeField] private TMP_InputField passwordInput;

    [SerializeField] private Button loginButton;

    [SerializeField] private Toggle rememberMeToggel;

    [SerializeField] private PlayerIdentifierSelection playerIdentifierSelection;
    [SerializeField] private GameObject settingsPanel;
    [SerializeField] private GameObject loginPanel;
    [SerializeField] private GameObject mainMenuPanel;


    /// <summary>
    /// True only when the stored RememberMe flag equals 1; a missing key counts as false.
    /// </summary>
    bool RemeberMe
    {
        get
        {
            if (!PlayerPrefs.HasKey("RememberMe"))
            {
                return false;
            }

            else
            {
                if (PlayerPrefs.GetInt("RememberMe") == 1)
                {
                    return true;
                }
            }

            return false;
        }
    }

    string Username
    {
        get
        {
            if (!PlayerPrefs.HasKey("Username"))
            {
                return null;
            }

            return PlayerPrefs.GetString("Username");
        }
    }

    /// <summary>
    /// Null when no key is stored, which makes Login return early; a stored empty string is
    /// returned as is.
    /// </summary>
    string Password
    {
        get
        {
            if (!PlayerPrefs.HasKey("Password"))
            {
                return null;
            }

            return PlayerPrefs.GetString("Password");
        }
    }

    void Start()
    {

        if (RemeberMe)
        {
            Login(Username, Password);
        }


        loginButton.onClick.AddListener(() =>
        {
            Login(usernameInput.text, passwordInput.text);
        });

        // The toggle shows the stored choice, and Login reads it when saving credentials.
        rememberMeToggel.isOn = RemeberMe;
    }

    void Login(string username, string password)
    {
        if (username == null || password == null)
        {
            return;
        }

        // Disabled while a request runs; both token callbacks turn it back on.
        loginButton.interactable = false;

        RestManager.GetAccessToken(username, password, () =>
            {
                RestManager.GetAccountList(
                (accountList) =>
                {
                    GameManager.SetPlayerAccounts(accountList);
                    // SetPlayerAccounts comes first because OpenNextPanel checks the stored
                    // identifier against GameManager.PlayerAccounts.
                    playerIdentifierSelection.PopulateDropdown(accountList);

                    OpenNextPanel();
                },
                (error) =>
                {
                    Debug.Log(error.Code);
                });

                // Written in the token success callback, beside the account list request rather
                // than after its result. The password is kept only when the toggle is on;
                // otherwise an empty string is stored.
                PlayerPrefs.SetString("Username", username);
                PlayerPrefs.SetString("Password", rememberMeToggel.isOn ? password : "");
                PlayerPrefs.SetInt("RememberMe", rememberMeToggel.isOn ? 1 : 0);

                loginButton.interactable = true;

            },
            (error) =>
            {
                Debug.Log(error.Code);
                loginButton.interactable = true;
            });
    }

    void OpenNextPanel()
    {
        // check if player has already been selected in ui
        if (PlayerPrefs.HasKey("PlayerIdentifier"))
        {
            var identifier = PlayerPrefs.GetString("PlayerIdentifier");
            // Player.ID takes the stored identifier even when it is not among the fetched
            // accounts.
            Player.ID = identifier;
            if (PlayerIdentifierExists(identifier))
            {
                RestManager.GetAccount(identifier, (playerAccount) =>
                {
                    if (!string.IsNullOrEmpty(playerAccount.save))
                    {
                        // With an empty save string LoadSave is skipped; otherwise the parsed save
                        // also becomes SaveManager.Save.
                        Player.LoadSave(SaveManager.Save = JsonConvert.DeserializeObject<Save>(playerAccount.save));
                    }

                    settingsPanel.SetActive(false);
                    loginPanel.SetActive(false);
                    mainMenuPanel.SetActive(true);
                },
                (error) =>
                {
                    Debug.Log(error.Code);
                    loginButton.interactable = true;
                });

                return;
            }

            // The identifier is not among the accounts, so this falls back to the settings panel,
            // as when none is stored.
            settingsPanel.SetActive(true);
            loginPanel.SetActive(false);
        }
        else
        {
            settingsPanel.SetActive(true);
            loginPanel.SetActive(false);
        }
    }

    bool PlayerIdentifierExists(string identifier)
    {
        // Linear scan by identifier; a null or empty account list means no match.
        if (GameManager.PlayerAccounts == null || GameManager.PlayerAccounts.Count <= 0)
        {
            return false;
        }

        var i = 0;

        while (i < GameManager.PlayerAccounts.Count)
        {
            if (GameManager.PlayerAccounts[i].identifier == identifier)
            {
                return true;
            }

            i++;
        }

        return false;
    }
}
