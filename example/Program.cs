// The host program: it plays Unity's part (running the frames) and the player's (typing and
// clicking in the TapUI panel), with commands read from standard input.
using System;
using System.Globalization;
using System.Threading;
using AlmeRel.Unity;
using AlmeRel.Unity.UI;
using UnityEngine;
using UnityEngine.UI;

namespace AlmeRel.Unity.Example
{
    /// <summary>
    /// Drives the login panel from standard input. After start-up frames it prints each active Text
    /// and InputField under the TapUI object, then reads commands a line at a time: type sets an
    /// InputField's text, click invokes a Button's onClick, and wait advances frames without
    /// sleeping. Each accepted command is followed by real-time frames until no request is in
    /// flight, then a fresh printout.
    /// </summary>
    public static class Program
    {
        private const float FrameTime = 1f / 60;

        public static void Main()
        {
            FendeLio.Init();
            FendeLio.EnableLoginUI();
            // Lets each behaviour's Start and first Update run, and any request they send finish,
            // before the panel is searched and printed; an active TapUI must exist by then.
            RunFrames();
            Transform root = UnityEngine.Object.FindObjectOfType<TapUI>().transform;
            Print(root);

            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                // Splitting into at most three parts keeps the spaces in typed text: "type Name
                // Jane Doe" gives type, Name and "Jane Doe".
                string[] words = line.Trim().Split(' ', 3);
                Transform named = words.Length > 1 ? FindNamed(root, words[1]) : null;
                Console.WriteLine("> " + line.Trim());
                // For wait the second word is a number, not a name, so only wait may go on without
                // a match; any other miss skips the frames and the printout.
                if (words[0] != "wait" && named == null)
                {
                    Console.WriteLine("Nothing shown is named " + (words.Length > 1 ? words[1] : string.Empty));
                    continue;
                }
                if (words[0] == "type" && named.GetComponent<InputField>() != null)
                {
                    named.GetComponent<InputField>().text = words.Length > 2 ? words[2] : string.Empty;
                }
                else if (words[0] == "click" && named.GetComponent<Button>() != null)
                {
                    named.GetComponent<Button>().onClick.Invoke();
                }
                else if (words[0] == "wait" && words.Length > 1)
                {
                    // Game time jumps without sleeping, one FrameTime a step, so wait 0.5 runs
                    // about 30 frames; the seconds parse with the invariant culture, so 0.5 reads
                    // the same on any locale.
                    for (float waited = 0; waited < float.Parse(words[1], CultureInfo.InvariantCulture); waited += FrameTime)
                    {
                        FrameLoop.RunFrame(FrameTime);
                    }
                }
                else
                {
                    Console.WriteLine("Commands: type NAME TEXT, click NAME, wait SECONDS, quit");
                    continue;
                }
                RunFrames();
                Print(root);
            }
        }

        /// <summary>
        /// Runs frames at the pace of real time until no web request is in flight.
        /// </summary>
        private static void RunFrames()
        {
            // The do-while runs at least one frame even with nothing in flight, and the sleep
            // keeps frames near real time while answers arrive on other threads.
            do
            {
                FrameLoop.RunFrame(FrameTime);
                Thread.Sleep(TimeSpan.FromSeconds(FrameTime));
            }
            while (FrameLoop.IsRequestInFlight);
        }

        /// <summary>
        /// The first active object of that name, as only what is shown can be typed in or clicked.
        /// </summary>
        private static Transform FindNamed(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (!child.gameObject.activeInHierarchy)
                {
                    continue;
                }
                // Depth first: a child's own name is checked before its descendants, and an
                // earlier sibling's whole subtree before a later sibling.
                Transform found = child.gameObject.name == name ? child : FindNamed(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Prints every active Text and InputField with its name and text, then the overlay's state.
        /// </summary>
        private static void Print(Transform parent)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (!child.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (child.GetComponent<Text>() != null)
                {
                    Console.WriteLine("  " + child.gameObject.name + ": " + child.GetComponent<Text>().text.Replace("\n", " | "));
                }
                if (child.GetComponent<InputField>() != null)
                {
                    Console.WriteLine("  " + child.gameObject.name + " [" + child.GetComponent<InputField>().text + "]");
                }
                Print(child);
            }
            // True only for the top call when the root has no parent, so the overlay line comes
            // once, last; Find reaches inactive children, so a hidden overlay still reports.
            if (parent.parent == null)
            {
                Console.WriteLine("  loading overlay: " + (parent.Find("Canvas (Tap-Project)/Display-Adjust/Black-Overlay").gameObject.activeSelf ? "shown" : "hidden"));
            }
        }
    }
}
