/*
 * Lets the user choose which player account to play as. PopulateDropdown fills a dropdown with
 * account identifiers and preselects the one stored in PlayerPrefs, and dropdown changes show that
 * player's first and last name. The enter button stores the choice and loads that account's save
 * from the REST service before opening the main menu.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Omega.Rest;
using Omega.Rest.RestUtil;
using Newtonsoft.Json;

public class PlayerIdentifierSelection : MonoBehaviour
{
    [SerializeField] private TMP_Dropdown identifierDropdown;


    [SerializeField] private TMP_Text firstNameText;
    [SerializeField] private TMP_Text lastNameText;

    [SerializeField] private Button enterButton;
    [SerializeField] private GameObject settingsPanel;
    [SerializeField] private GameObject mainMenuPanel;


    /// <summary>
    /// Indices match the dropdown options, since both come from the same list in PopulateDropdown.
    /// </summary>
    List<PlayerAccountInfo> currentPlayers = new List<PlayerAccountInfo>();
    int currentPlayerIndex = 0;  // currently set player


    void Awake()
    {
        enterButton.onClick.AddListener(ChangePlayer);

        identifierDropdown.onValueChanged.RemoveAllListeners();
        identifierDropdown.onValueChanged.AddListener(OnDropdownChanged);
    }

    public void PopulateDropdown(List<PlayerAccountInfo> players)
    {
        currentPlayers = players;

        identifierDropdown.ClearOptions();

        List<string> identifiers = new List<string>();

        foreach (PlayerAccountInfo player in players)
        {
            identifiers.Add(player.identifier);
        }

        identifierDropdown.AddOptions(identifiers);

        // set current player index
        string identifierPrefs = PlayerPrefs.GetString("PlayerIdentifier", string.Empty);
        currentPlayerIndex = 0;
        if (!string.IsNullOrEmpty(identifierPrefs))
        {
            // With duplicate identifiers IndexOf returns the first; an identifier not in the list
            // falls back to index 0.
            currentPlayerIndex = identifiers.IndexOf(identifierPrefs);
            if (currentPlayerIndex == -1)
            {
                currentPlayerIndex = 0;
            }
        }

        // The setter raises onValueChanged only when the index changes, so the names are also set
        // explicitly below.
        identifierDropdown.value = currentPlayerIndex;
        identifierDropdown.RefreshShownValue();

        // Also update the first/last name text
        UpdateDisplayedPlayer(currentPlayerIndex);
    }

    void OnDropdownChanged(int index)
    {
        if (index < 0 || index >= currentPlayers.Count)
        {
            return;
        }

        PlayerAccountInfo selected = currentPlayers[index];
        firstNameText.text = selected.firstName;
        lastNameText.text = selected.lastName;
    }

    void ChangePlayer()
    {
        // Guards against an empty list, where dropdown value 0 has no matching player.
        if (identifierDropdown.value >= currentPlayers.Count)
        {
            return;
        }

        PlayerAccountInfo selected = currentPlayers[identifierDropdown.value];

        // Stored before the request, so a failed fetch still leaves this identifier selected for
        // the next login.
        PlayerPrefs.SetString("PlayerIdentifier", selected.identifier);

        enterButton.interactable = false;

        RestManager.GetAccount(selected.identifier, (playerAccount) =>
        {
            if(!string.IsNullOrEmpty(playerAccount.save))
            {
                Player.LoadSave(SaveManager.Save = JsonConvert.DeserializeObject<Save>(playerAccount.save));
            }
            else
            {
                // No save: start afresh rather than with the previous player's save.
                SaveManager.Save = null;
                // A fresh save has no month, day 0, an empty breakdown string, no achievements and
                // new stats.
                Player.LoadSave(new Save(null, 0, "", new List<string>(), new Statistics.Stats()));
            }
                
            settingsPanel.SetActive(false);
            mainMenuPanel.SetActive(true);
            // Player.ID is set only after the save has loaded, and the button is re-enabled on
            // both outcomes.
            Player.ID = selected.identifier;
            enterButton.interactable = true;            
        },
        (error) =>
        {
            Debug.Log(error.Code);
            enterButton.interactable = true;
        });
    }

    void UpdateDisplayedPlayer(int index)
    {
        if (index < 0 || index >= currentPlayers.Count) return;

        PlayerAccountInfo player = currentPlayers[index];
        firstNameText.text = player.firstName;
        lastNameText.text = player.lastName;
    }
}
