/*
 * In Awake, schedules every configured entry at once, each timed from Awake. Activate, Deactivate
 * and ReloadLevel wait in coroutines, and Destroy uses Unity's delayed destroy. Entries are
 * wrapped in a serializable class so the Inspector can edit the array.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityStandardAssets.Utility
{
    public class TimedObjectActivator : MonoBehaviour
    {
        public Entries entries = new Entries();

        public enum Action
        {
            Activate,
            Deactivate,
            Destroy,
            ReloadLevel,
            /// <summary>
            /// Awake's switch has no case for Call, so such entries do nothing.
            /// </summary>
            Call,
        }

        [Serializable]
        public class Entry
        {
            public GameObject target;
            public Action action;
            public float delay;
        }

        [Serializable]
        public class Entries
        {
            public Entry[] entries;
        }

        private void Awake()
        {
            foreach (var entry in entries.entries)
            {
                switch (entry.action)
                {
                    case Action.Activate:
                        StartCoroutine(Activate(entry));
                        break;
                    case Action.Deactivate:
                        StartCoroutine(Deactivate(entry));
                        break;
                    case Action.Destroy:
                        // The engine handles the delay here, so this keeps working even if this
                        // object is disabled. The coroutine actions stop if it is.
                        Destroy(entry.target, entry.delay);
                        break;
                    case Action.ReloadLevel:
                        StartCoroutine(ReloadLevel(entry));
                        break;
                }
            }
        }

        private IEnumerator Activate(Entry entry)
        {
            yield return new WaitForSeconds(entry.delay);
            entry.target.SetActive(true);
        }

        private IEnumerator Deactivate(Entry entry)
        {
            yield return new WaitForSeconds(entry.delay);
            entry.target.SetActive(false);
        }

        private IEnumerator ReloadLevel(Entry entry)
        {
            yield return new WaitForSeconds(entry.delay);
            // Reloads the first loaded scene by name, which may not be the scene holding this
            // object.
            SceneManager.LoadScene(SceneManager.GetSceneAt(0).name);
        }
    }
}
