/*
 * Fills one popup panel from a PopupCreateInfo and hands it back to PopupManager when a button is
 * pressed. SetupPopup sets the title, reuses or creates pooled text and image children for each
 * content entry, hides leftover pooled children, and wires up to two buttons. Each button click
 * first runs the caller's action and then calls PopupManager.CloseContainer, which animates the
 * panel out and moves its queue on. On enable, a layout rebuild is deferred with Task.Yield so the
 * newly activated children get laid out, and OnDisablePopup is raised on every deactivation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Popup
{
    public class PopupContainer : MonoBehaviour
    {
        // Main reference for the Popup (usually a child of popup canvas)
        // Transform for Each of the Childs in the Popup
        
        [SerializeField] private Transform contentParent;
        /// <summary>
        /// Cloned under contentParent when a popup has more text entries than the pool holds; the
        /// clone's root needs a TMP_Text or its text is left as the prefab had it.
        /// </summary>
        [SerializeField] private GameObject textPrefab;
        /// <summary>
        /// Clones are read through GetComponentsInChildren&lt;Image&gt;()[1], so the prefab needs
        /// at least two Image components, and the second one found is the one that shows the
        /// sprite.
        /// </summary>
        [SerializeField] private GameObject imagePrefab;
        
        
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text leftButtonText;
        [SerializeField] private TMP_Text rightButtonText;
        
        [SerializeField] private Button leftButton;
        [SerializeField] private Button rightButton;


        /// <summary>
        /// Kept so PopupManager.CloseContainer can read what the other slot is showing, for example
        /// whether it blocks the background.
        /// </summary>
        public PopupCreateInfo popupCreateInfo { get; private set; }
        /// <summary>
        /// Raised from OnDisable, so it fires when the manager deactivates the container after a
        /// close tween or in ClosePopups.
        /// </summary>
        public Action OnDisablePopup;

        
        /// <summary>
        /// Pools grow but never shrink. Example: a popup with 3 texts followed by one with 1 text
        /// keeps all 3 text objects, reactivating the first and hiding the other 2.
        /// </summary>
        public void SetupPopup(PopupCreateInfo info)
        {
            // Assigns the create info to the Popup
            popupCreateInfo = info;
            
            titleText.text = info.Title;
            
            int textCount = 0;
            int imageCount = 0;

            // Setting texts and images for the container
            foreach (PopupContent content in info.Content)
            {
                if (content.ContentType == PopupContentType.TEXT)
                {
                    GameObject instance;
                    // textCount counts only text entries, so texts and images are pooled
                    // independently of their order in info.Content.
                    if (textCount < activeTexts.Count)
                    {
                        instance = activeTexts[textCount];
                        instance.SetActive(true);
                    }
                    else
                    {
                        instance = Instantiate(textPrefab, contentParent);
                        activeTexts.Add(instance);
                    }
                    // If the root has no TMP_Text, the object stays visible with whatever text the
                    // prefab had.
                    TMP_Text newText = instance.GetComponent<TMP_Text>();
                    
                    if (newText != null)
                    {
                        newText.text = content.Text;
                    }

                    textCount++;
                }
                else if (content.ContentType == PopupContentType.IMAGE)
                {
                    GameObject instance;
                    if (imageCount < activeImages.Count)
                    {
                        instance = activeImages[imageCount];
                        instance.SetActive(true);
                    }
                    else
                    {
                        instance = Instantiate(imagePrefab, contentParent);
                        activeImages.Add(instance);
                    }
                    // Takes the second Image found in the hierarchy, skipping the first.
                    Image newImage = instance.GetComponentsInChildren<Image>()[1];
                    if (newImage != null)
                    {
                        newImage.sprite = content.Image;
                        newImage.preserveAspect = true;
                        newImage.color = content.Color;
                    }

                    imageCount++;
                }
            }

            // Deactivate unused pooled UI elements
            for (int i = textCount; i < activeTexts.Count; i++)
            {
                // Indices from textCount onward were filled by an earlier, longer popup; hiding
                // them instead of destroying them keeps them for reuse.
                activeTexts[i].SetActive(false);
            }
            for (int i = imageCount; i < activeImages.Count; i++)
            {
                activeImages[i].SetActive(false);
            }

            // Showing buttons
            bool showLeftButton = info.LeftButtonCreateInfo.IsUsed;
            bool showRightButton = info.RightButtonCreateInfo.IsUsed;
            leftButton.gameObject.SetActive(showLeftButton);

            if (showLeftButton)
            {
                leftButtonText.text = info.LeftButtonCreateInfo.Text;

                // The same Button is reused by every popup, so old listeners must be cleared.
                // Otherwise each setup would stack another close call and the previous popup's
                // action.
                leftButton.onClick.RemoveAllListeners();
                // The lambda captures info, so the click runs the action of the popup being set up
                // now; the null-conditional lets a used button have no action.
                leftButton.onClick.AddListener(() => info.LeftButtonCreateInfo.OnClickAction?.Invoke());
                // Added after the caller's action, so that action runs before the close animation
                // starts.
                leftButton.onClick.AddListener(() => PopupManager.CloseContainer(this, info));
            }
            
            rightButton.gameObject.SetActive(showRightButton);

            if (showRightButton)
            {
                rightButtonText.text = info.RightButtonCreateInfo.Text;

                rightButton.onClick.RemoveAllListeners();
                rightButton.onClick.AddListener(() => info.RightButtonCreateInfo.OnClickAction?.Invoke());
                rightButton.onClick.AddListener(() => PopupManager.CloseContainer(this, info));
            }

            // When neither button is used, the right button is forced on as a plain Close button
            // so the popup can still be dismissed.
            if (!showLeftButton && !showRightButton)
            {
                rightButton.gameObject.SetActive(true);
                rightButtonText.text = "Close";
                rightButton.onClick.RemoveAllListeners();
                rightButton.onClick.AddListener(() => PopupManager.CloseContainer(this, info));
            }
        }

        private void OnDisable()
        {
            OnDisablePopup?.Invoke();
        }

        // Get the timing right
        private void OnEnable()
        {
            // The manager activates the container only after SetupPopup has filled it, so this
            // rebuild includes the new content.
            ForceRebuildLayoutImmediateNextFrame(gameObject);
        }

        /// <summary>
        /// async void, so the caller does not wait for the rebuild and gets no task back.
        /// </summary>
        private static async void ForceRebuildLayoutImmediateNextFrame(GameObject root)
        {
            await Task.Yield();

            LayoutRebuilder.ForceRebuildLayoutImmediate(root.transform as RectTransform);
        }
        // list references for game objects

        private List<GameObject> activeTexts = new List<GameObject>();
        /// <summary>
        /// Indexed in parallel with imageCount in SetupPopup; entries are never removed.
        /// </summary>
        private List<GameObject> activeImages = new List<GameObject>();
    }
}
