/*
 * Switches the screen to one tagged panel. Every other shown panel starts hiding at once, and all
 * the hides are awaited together. Only then is the target shown, either whole or part by part.
 * Panels come from the inspector list, and the static Instance is set in Awake or found in the
 * scene.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace AldaRio.General
{
    /// <summary>
    /// Slides panels in and out: the shown panels leave before the requested one comes in.
    /// </summary>
    public class TransitionManager : MonoBehaviour
    {
        [SerializeField] private List<PanelEntry> panels;

        // Milliseconds between the parts of a panel shown one after another.
        private const int SEQUENTIAL_DELAY = 200;

        private static TransitionManager instance;
        public static TransitionManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindFirstObjectByType<TransitionManager>();
                }
                return instance;
            }
        }

        private void Awake()
        {
            instance = this;
        }

        public async Task Transition(PanelTag panelTag, bool isSequential)
        {
            PanelController target = null;
            List<Task> hideTasks = new List<Task>();
            foreach (PanelEntry entry in panels)
            {
                // If several entries share the tag, the last one becomes the target.
                if (entry.Tag == panelTag)
                {
                    target = entry.Panel;
                }
                else if (entry.Panel.IsShown)
                {
                    // Hides are started without awaiting so that they run in parallel. Panels
                    // already hidden are left alone, and the target is never hidden even if it is
                    // shown.
                    hideTasks.Add(entry.Panel.HidePanel());
                }
            }

            await Task.WhenAll(hideTasks);

            if (isSequential)
            {
                await target.ShowPanelSequentialy(SEQUENTIAL_DELAY);
            }
            else
            {
                await target.ShowPanel();
            }
        }

        [Serializable]
        private struct PanelEntry
        {
            public PanelTag Tag;
            public PanelController Panel;
        }
    }
}
