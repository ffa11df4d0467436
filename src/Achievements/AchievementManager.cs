/*
 * Unlocks achievements from an inspector-set list by comparing each entry's perfect-payment
 * requirement with the player's stats. It records each new name on the static Player and shows one
 * small popup for it. The manager is a scene singleton: Awake sets the instance, and the Instance
 * getter searches the scene if it is read before Awake has run.
 */
using System;
using Popup;
using UnityEngine;

namespace Achievements
{
    [Serializable]
    public class Achievement
    {
        public string Name;
        public string Description;
        public int RequiredPerfectPayments;
    }

    public class AchievementManager : MonoBehaviour
    {
        [SerializeField] private Achievement[] achievements;

        private static AchievementManager instance;
        public static AchievementManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindFirstObjectByType<AchievementManager>();
                }
                return instance;
            }
        }

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Each achievement not yet held whose requirement is met is kept and announced once in
        /// the small popup slot.
        /// </summary>
        public void CheckAchievements()
        {
            foreach (Achievement achievement in achievements)
            {
                // The Name is the only key, so a later entry whose Name is already held is skipped
                // even if its own requirement is met. With 3 perfect payments, an entry needing 3
                // unlocks and one needing 4 is skipped.
                if (Player.AchievementNames.Contains(achievement.Name) || Player.Stats.PerfectPayments < achievement.RequiredPerfectPayments)
                {
                    continue;
                }

                Player.AchievementNames.Add(achievement.Name);
                PopupManager.ShowPopup(new PopupCreateInfo
                {
                    PopupType = PopupType.SMALL,
                    Title = "Achievement unlocked",
                    Content = new[]
                    {
                        new PopupContent
                        {
                            ContentType = PopupContentType.TEXT,
                            Text = achievement.Name + ": " + achievement.Description
                        }
                    }
                });
            }
        }
    }
}
