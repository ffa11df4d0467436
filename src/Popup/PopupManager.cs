/*
 * Runs two popup slots: a large container that scales in and out, a small one that slides in on X,
 * and a shared fade image behind blocking popups. ShowPopup passes each PopupCreateInfo to
 * QueuePopup. If the slot for its type is free, the slot is marked busy and the popup is shown at
 * once; otherwise it waits in that slot's FIFO queue. A container's button calls CloseContainer,
 * which tweens the panel out. When the tween completes, the panel is deactivated and OnPopupClosed
 * either shows the next queued info for that slot or frees the slot. Static getters build
 * ready-made infos for payment results and month changes.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Prime31.MessageKitLite;
using UnityEngine.UI;

namespace Popup
{
    public class PopupManager : MonoBehaviour
    {
        // Singleton
        [SerializeField] private PopupContainer largePopup;
        /// <summary>
        /// Receives every popup type other than LARGE; its anchored X is tweened to 0 to show and
        /// to SIDE_MOVEMENT to hide.
        /// </summary>
        [SerializeField] private PopupContainer smallPopup;
        
        /// <summary>
        /// Shared by both slots; it stays up while any on-screen popup blocks the background.
        /// </summary>
        [SerializeField] private UnityEngine.UI.Image fadeImage;
        
        /// <summary>
        /// Read by the Get...Info builders through Instance, so those builders need a PopupManager
        /// in the scene.
        /// </summary>
        [SerializeField] private Sprite congratulationsSprite;

        
        public static PopupManager Instance
        {
            get
            {
                if (instance == null)
                {
                    // Searches the scene only while nothing is cached, so static calls made before
                    // Awake still reach the scene's PopupManager.
                    instance = FindFirstObjectByType<PopupManager>();
                }
                return instance;
            }
        }

        private static PopupManager instance;

        /// <summary>
        /// Alpha the fade image tweens to when a blocking popup is shown.
        /// </summary>
        private const float ALPHA_FADE = 0.6f;
        /// <summary>
        /// Seconds used by every show, hide and fade tween. A queued popup appears only after the
        /// previous close tween ends, so each one waits at least this long.
        /// </summary>
        private const float TWEEN_DURATION = 1;
        /// <summary>
        /// Anchored X the small container slides to on close. Showing slides it back to 0 from
        /// wherever it currently is.
        /// </summary>
        private const float SIDE_MOVEMENT = 600;

        /// <summary>
        /// Hides both containers and the fade at startup, so the first show always goes through
        /// SetActive(true) and its OnEnable layout rebuild.
        /// </summary>
        private void Awake()
        {
            instance = this;
            largePopup.gameObject.SetActive(false);
            smallPopup.gameObject.SetActive(false);
            fadeImage.gameObject.SetActive(false);
        }

        // Only one single parameter and it is a struct
        public static void ShowPopup(PopupCreateInfo popup)
        {
            // Forward whatever you get to the main script to do the work
            Instance.QueuePopup(popup);
        }

        // Create a queue system for the popups 
        private Queue<PopupCreateInfo> largePopupQueue = new Queue<PopupCreateInfo>();
        /// <summary>
        /// Each slot has its own queue, so a waiting small popup is never held up by a large one.
        /// </summary>
        private Queue<PopupCreateInfo> smallPopupQueue = new Queue<PopupCreateInfo>();

        /// <summary>
        /// True from the moment a popup is shown in the slot until a close finds that slot's queue
        /// empty; while true, new popups of that type are queued.
        /// </summary>
        private bool largePopupBusy;
        private bool smallPopupBusy;

        /// <summary>
        /// Any type other than LARGE goes to the small slot. The busy flag is set here and is
        /// cleared in OnPopupClosed when that slot's queue is empty, or by ClosePopups. A large and
        /// a small popup can be on screen together, but never two of the same kind.
        /// </summary>
        private void QueuePopup(PopupCreateInfo popupInfo)
        {
            // Example: LARGE popups A, B and C are posted in a row. A is shown and sets
            // largePopupBusy, while B and C are enqueued. Closing A shows B, closing B shows C,
            // and closing C clears the flag.
            if (popupInfo.PopupType == PopupType.LARGE)
            {
                if (largePopupBusy)
                {
                    largePopupQueue.Enqueue(popupInfo);
                    return;
                }
                else
                {
                    largePopupBusy = true;
                }
            }
            else
            {
                if (smallPopupBusy)
                {
                    smallPopupQueue.Enqueue(popupInfo);
                    return;
                }
                else
                {
                    smallPopupBusy = true;
                }
            }

            // No problems with the popup on the screen, just show this one right away
            ShowInfo(popupInfo);
        }

        /// <summary>
        /// Called by QueuePopup and OnPopupClosed. It never touches the busy flags, so the caller
        /// must already hold the slot.
        /// </summary>
        private void ShowInfo(PopupCreateInfo popupInfo)
        {
            PopupContainer container = GetContainer(popupInfo.PopupType);
            
            // Content and buttons are set before ShowContainer activates the panel, so OnEnable's
            // rebuild sees the new content.
            container.SetupPopup(popupInfo);                
            
            ShowContainer(container, popupInfo.PopupType); // can play animations etc..
            
            // A non-blocking popup leaves the fade as it is, so it keeps the dim set by a blocking
            // popup in the other slot.
            if (popupInfo.BlockBackground)
            {
                FadeBackground();
            }
        }


        /// <summary>
        /// Alpha is reset to 0 first, so every blocking popup fades in from transparent to
        /// ALPHA_FADE rather than from the previous alpha. A fade-out still running is killed, so
        /// its end does not hide the fade again.
        /// </summary>
        private void FadeBackground()
        {
            fadeImage.DOKill();
            // Activated before the tween so the fade is visible while its alpha rises.
            fadeImage.gameObject.SetActive(true);
            Color fadeColor = fadeImage.color;
            fadeColor.a = 0;
            fadeImage.color = fadeColor;
            fadeImage.DOFade(ALPHA_FADE, TWEEN_DURATION);
        }

        
        /// <summary>
        /// Called from the container's button listeners with the info captured at setup. The switch
        /// picks the exit animation that matches the entry chosen in ShowContainer.
        /// </summary>
        public static void CloseContainer(PopupContainer popupContainer, PopupCreateInfo popupCreateInfo)
        {
            switch (popupCreateInfo.PopupType)
            {
                case PopupType.LARGE:
                    MinimizeContainer(popupContainer, popupCreateInfo.PopupType);
                    break;
                
                case PopupType.SMALL:
                    HideRightContainer(popupContainer,  popupCreateInfo.PopupType);
                    break;

            }
            
            // The other slot is whichever container is not the one closing, found by reference
            // against the manager's fields.
            PopupContainer other = popupContainer == Instance.largePopup ? Instance.smallPopup : Instance.largePopup;
            // Example: a blocking large popup closes while a blocking small one is still shown, so
            // the fade stays. If the small one were hidden or non-blocking, the fade would go to
            // alpha 0 and then be deactivated.
            if (popupCreateInfo.BlockBackground && !(other.gameObject.activeSelf && other.popupCreateInfo.BlockBackground))
            {
                // Starts at once, alongside the close tween rather than after it; FadeBackground
                // kills this tween if a new blocking popup appears before it ends.
                Instance.fadeImage.DOFade(0, TWEEN_DURATION).OnComplete(() =>
                {
                    Instance.fadeImage.gameObject.SetActive(false);
                });
            }
        }

        /// <summary>
        /// Hides both containers at once and drops everything queued, without waiting for close
        /// animations. OnPopupClosed is not called, so both slots are freed here.
        /// </summary>
        public static void ClosePopups()
        {
            Instance.largePopup.gameObject.SetActive(false);
            Instance.smallPopup.gameObject.SetActive(false);
            // Clearing the queues together with the flags means the next ShowPopup of either type
            // is shown at once.
            Instance.largePopupQueue.Clear();
            Instance.smallPopupQueue.Clear();
            Instance.largePopupBusy = false;
            Instance.smallPopupBusy = false;
            
            // Runs even if no popup was blocking; its completion deactivates the image.
            Instance.fadeImage.DOFade(0, TWEEN_DURATION).OnComplete(() =>
            {
                Instance.fadeImage.gameObject.SetActive(false);
            });
        }

        // Check the Queue on the popup and show the next one that is ready
        private static void OnPopupClosed(PopupType popupType)
        {
            // Reached only from a close tween's completion, after the container is deactivated. A
            // dequeued popup reuses the same container, which reactivates it and runs OnEnable
            // again.
            if (popupType == PopupType.LARGE)
            {
                if (Instance.largePopupQueue.Count > 0)
                {
                    // The busy flag stays true across the handover, so a ShowPopup arriving now is
                    // queued behind this one instead of being shown beside it.
                    PopupCreateInfo popupInfo = Instance.largePopupQueue.Dequeue();
                    Instance.ShowInfo(popupInfo);
                }
                else
                {
                    Instance.largePopupBusy = false;
                }
            }
            else
            {
                if (Instance.smallPopupQueue.Count > 0)
                {
                    PopupCreateInfo popupInfo = Instance.smallPopupQueue.Dequeue();
                    Instance.ShowInfo(popupInfo);
                }
                else
                {
                    Instance.smallPopupBusy = false;
                }
            }
        }

        /// <summary>
        /// LARGE scales up and SMALL slides in; CloseContainer uses the matching exit for each.
        /// </summary>
        private static void ShowContainer(PopupContainer popupContainer, PopupType popupType)
        {
            switch (popupType)
            {
                case PopupType.LARGE:
                    MaximizeContainer(popupContainer);
                    break;
                
                case PopupType.SMALL:
                    ShowRightContainer(popupContainer);
                    break;
            }
        }

        private static void MaximizeContainer(PopupContainer popupContainer)
        {
            // Scale is set to zero before activation, so the panel grows from nothing instead of
            // appearing at its previous scale.
            popupContainer.transform.localScale = Vector3.zero;
            popupContainer.gameObject.SetActive(true);
            
            // Ease.InExpo keeps the scale small for most of TWEEN_DURATION and grows it quickly at
            // the end.
            popupContainer.transform.DOScale(Vector3.one, TWEEN_DURATION).SetEase(Ease.InExpo);
        }

        private static void MinimizeContainer(PopupContainer popupContainer, PopupType popupType)
        {
            // The object is deactivated, and the queue advanced, only when the shrink completes,
            // so the next large popup never overlaps this one.
            popupContainer.transform.DOScale(Vector3.zero, TWEEN_DURATION).SetEase(Ease.OutCubic).OnComplete(() =>
            {
               popupContainer.gameObject.SetActive(false);
               OnPopupClosed(popupType); 
            });
        }


        private static void ShowRightContainer(PopupContainer popupContainer)
        {
            // Activated before the slide so the movement is visible; after an earlier close it
            // starts from SIDE_MOVEMENT.
            popupContainer.gameObject.SetActive(true);
            ((RectTransform)popupContainer.transform).DOAnchorPos3DX(0, TWEEN_DURATION).SetEase(Ease.OutCubic);
        }

        private static void HideRightContainer(PopupContainer popupContainer, PopupType popupType)
        {
            ((RectTransform)popupContainer.transform).DOAnchorPos3DX(SIDE_MOVEMENT, TWEEN_DURATION).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                // As with the large container, deactivation and the queue advance wait for the
                // slide-out to finish.
                popupContainer.gameObject.SetActive(false);
                OnPopupClosed(popupType); 
                
            });
        }
        
        /// <summary>
        /// Any non-LARGE type maps to smallPopup, matching QueuePopup's routing.
        /// </summary>
        private PopupContainer GetContainer(PopupType popupType)
        {
            if (popupType == PopupType.LARGE)
            {
                return largePopup;
            }
            else
            {
                return smallPopup;
            }
        }
        /// <summary>
        /// Drops only the waiting large popups. The one on screen stays, and its close finds the
        /// queue empty and frees the slot.
        /// </summary>
        public static void ClearLargePopupQueue()
        {
            Instance.largePopupQueue.Clear();
        }
        
        public static void ClearSmallPopupQueue()
        {
            Instance.smallPopupQueue.Clear();
        }

        /// <summary>
        /// Clears both queues but, unlike ClosePopups, leaves the popups on screen and the busy
        /// flags as they are.
        /// </summary>
        public static void ClearAllQueues()
        {
            Instance.largePopupQueue.Clear();
            Instance.smallPopupQueue.Clear();
        }

        /// <summary>
        /// Builds a new info on each call. It only describes the popup; the caller still passes it
        /// to ShowPopup. The button has no OnClickAction, so clicking it only closes the popup.
        /// </summary>
        public static PopupCreateInfo GetCongratulationsInfo()
        {
            var info = new PopupCreateInfo
            {
                PopupType = PopupType.LARGE,
                Title = "Congratulations!",
                Content = new[]
                {
                    new PopupContent()
                    {
                        ContentType = PopupContentType.IMAGE,
                        Image = Instance.congratulationsSprite,
                        Color = Color.white
                    },
                    new PopupContent()
                    {
                        ContentType = PopupContentType.TEXT,
                        Text = "You did great!"
                    },
                },

                RightButtonCreateInfo = new PopupButtonCreateInfo
                {
                    IsUsed = true,
                    Text = "Continue"
                },
                
                BlockBackground = true
            };

            return info;
        }

        /// <summary>
        /// Same layout as GetCongratulationsInfo with a different message.
        /// </summary>
        public static PopupCreateInfo GetPerfectPaymentInfo()
        {
            var info = new PopupCreateInfo
            {
                PopupType = PopupType.LARGE,
                Title = "Congratulations!",
                Content = new[]
                {
                    new PopupContent()
                    {
                        ContentType = PopupContentType.IMAGE,
                        Image = Instance.congratulationsSprite,
                        Color = Color.white
                    },
                    new PopupContent()
                    {
                        ContentType = PopupContentType.TEXT,
                        Text = "You made a perfect payment!"
                    },
                },

                RightButtonCreateInfo = new PopupButtonCreateInfo
                {
                    IsUsed = true,
                    Text = "Continue"
                },
                
                BlockBackground = true
            };

            return info;
        }
        
        /// <summary>
        /// changeAmount is concatenated using default float formatting, so 2.5f shows as 2.5, or as
        /// 2,5 under a culture with comma decimals.
        /// </summary>
        public static PopupCreateInfo GetOverpaidInfo(float changeAmount)
        {
            var info = new PopupCreateInfo
            {
                PopupType = PopupType.LARGE,
                Title = "Congratulations!",
                Content = new[]
                {
                    new PopupContent()
                    {
                        ContentType = PopupContentType.IMAGE,
                        Image = Instance.congratulationsSprite,
                        Color = Color.white
                    },
                    new PopupContent()
                    {
                        ContentType = PopupContentType.TEXT,
                        Text = "You paid enough money!"
                    },
                    new PopupContent()
                    {
                        ContentType = PopupContentType.TEXT,
                        Text = "You change is: " + changeAmount + "€"
                    },
                },

                RightButtonCreateInfo = new PopupButtonCreateInfo
                {
                    IsUsed = true,
                    Text = "Continue"
                },
                
                BlockBackground = true
            };

            return info;
        }

        /// <summary>
        /// Has no image entry, so SetupPopup hides any pooled image objects left from an earlier
        /// popup.
        /// </summary>
        public static PopupCreateInfo GetUnderpaidInfo()
        {
            var info = new PopupCreateInfo
            {
                PopupType = PopupType.LARGE,
                Title = "Try Again",
                Content = new[]
                {
                    new PopupContent()
                    {
                        ContentType = PopupContentType.TEXT,
                        Text = "Not enough money!"
                    },
                },

                RightButtonCreateInfo = new PopupButtonCreateInfo
                {
                    IsUsed = true,
                    Text = "Continue"
                },
                
                BlockBackground = true
            };

            return info;
        }
        
        public static PopupCreateInfo GetMonthEconomicsInfo()
        {
            // Reads Player.LastMonthEconomics when called, so call it after the month's figures
            // are final. The space-padded labels line their colons up only in a monospaced font.
            string content = "This month you spent" + System.Environment.NewLine + "Obligatory spending : " + Player.LastMonthEconomics.GetObligatorySpending() + "€" + System.Environment.NewLine + "Optional spending   : " + Player.LastMonthEconomics.GetOptionalSpending() + "€" + System.Environment.NewLine + "Total               : " + Player.LastMonthEconomics.GetAmountSpent() + "€";  
            var info = new PopupCreateInfo
            {
                PopupType = PopupType.LARGE,
                Title = "Well Done",
                Content = new[]
                {
                    new PopupContent()
                    {
                        ContentType = PopupContentType.TEXT,
                        Text = content
                    }
                },

                RightButtonCreateInfo = new PopupButtonCreateInfo
                {
                    IsUsed = true,
                    Text = "Continue"
                },
                
                BlockBackground = true
            };

            return info;
        }
        
        public static PopupCreateInfo GetMonthStartInfo()
        {
            // The salary shown is the literal 800f; this method reads no player state.
            string content = "A new month starts" + System.Environment.NewLine + "You get paid : " + 800f + "€";  
            var info = new PopupCreateInfo
            {
                PopupType = PopupType.LARGE,
                Title = "New Month",
                Content = new[]
                {
                    new PopupContent()
                    {
                        ContentType = PopupContentType.TEXT,
                        Text = content
                    }
                },

                RightButtonCreateInfo = new PopupButtonCreateInfo
                {
                    IsUsed = true,
                    Text = "Continue"
                },
                
                BlockBackground = true
            };

            return info;
        }

        /// <summary>
        /// Two text entries, so this popup uses the first two pooled text objects.
        /// </summary>
        public static PopupCreateInfo GetInsufficientFundsInfo()
        {
            var info = new PopupCreateInfo
            {
                PopupType = PopupType.LARGE,
                Title = "Insufficient Funds",
                Content = new[]
                {
                    new PopupContent()
                    {
                        ContentType = PopupContentType.TEXT,
                        Text = "You dont have enough money for this payment"
                    },
                    new PopupContent()
                    {
                        ContentType = PopupContentType.TEXT,
                        Text = "Keep better track of your budget",
                    }
                },

                RightButtonCreateInfo = new PopupButtonCreateInfo
                {
                    IsUsed = true,
                    Text = "Continue"
                },
                
                BlockBackground = true
            };

            return info;
        }
    }
}
