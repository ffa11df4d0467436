/*
 * Configures RestManager from the Build asset's settings in Awake, so later requests reach that
 * server, and keeps a static player-account list that other code sets.
 */
using System.Collections.Generic;
using Omega.Rest;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    [SerializeField] private Build build;

    public static List<PlayerAccountInfo> PlayerAccounts { get; private set; }

    private void Awake()
    {
        RestManager.Initialize(build.Settings);
    }

    public static void SetPlayerAccounts(List<PlayerAccountInfo> playerAccounts)
    {
        PlayerAccounts = playerAccounts;
    }
}
