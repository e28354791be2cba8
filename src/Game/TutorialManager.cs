/*
 * Tracks which tutorials the player has finished and shows tutorial windows. Completion is kept
 * per tutorial type, which is the step's enum value divided by 10000, and is stored as a string
 * list in LocalCache. Showing a tutorial stores a callback and opens a window. Closing that window
 * calls complete, which sends the type to the server. setClearTutorials then merges the server's
 * list into the cache, saves it and runs the stored callback.
 */
using UnityEngine;
using Evrera;
using Evrera.Net;
using System;
using System.Collections.Generic;

namespace Game
{
    public class TutorialManager
    {
        /// <summary>
        /// Created lazily by the instance getter and shared by all callers.
        /// </summary>
        private static TutorialManager _instance;
        /// <summary>
        /// Stored by tutorial() and run by setClearTutorials once the server answers, then cleared
        /// so it runs at most once per request.
        /// </summary>
        private WindowParam.__onClose _callback;
        /// <summary>
        /// Passed to _callback as its argument; setClearTutorials resets it to null after each use.
        /// </summary>
        private WindowParam _prm;

        /// <summary>
        /// Set by StartTutorialStep and reset to NONE by complete before the server has answered.
        /// </summary>
        private TutorialStep _curTutorialStep;

        public static TutorialManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TutorialManager();
                }
                // Reloads the local cache on every access, not only when the instance is first
                // created.
                LocalCache.instance.load();
                return _instance;
            }
        }

        public void tutorial(TutorialStep step, WindowParam.__onClose callback, bool isSimple = false)
        {
            TouchConfig.enable = true;
            _callback = callback;
            WindowParam prm = new WindowParam();
            // Stores the enum's name, which _onCloseTutorial turns back into a step.
            prm["step"] = step.ToString();
            // Closing the window runs _onCloseTutorial, which reports the step's tutorial type as
            // completed.
            prm.onClose = _onCloseTutorial;
            prm.enableCloseViaCancelKey = false;
            // isSimple picks the simple window with UITutorial; otherwise the in-game window with
            // UITutorialIngame is shown.
            if (isSimple)
                WindowsManager.instance.show<UITutorial>("tutorial/uiTutorialSimple", prm);
            else
                WindowsManager.instance.show<UITutorialIngame>("tutorial/uiTutorial", prm);
        }

        /// <summary>
        /// Returns false without opening anything when the step's tutorial type is already in the
        /// local cache.
        /// </summary>
        public bool tryTutorial(TutorialStep step, WindowParam.__onClose callback, bool isSimple = false)
        {
            if (isCompleteLocal(step) == true)
            {
                return false;
            }
            tutorial(step, callback, isSimple);
            return true;
        }

        public bool isCompleteLocal(TutorialStep step)
        {
            int tutorialType = (int)step;
            // Integer division drops the step part, so a step value of 30002 becomes type 3,
            // stored as "3".
            tutorialType /= 10000;
            if (LocalCache.instance.m.doneTutorials.Contains(tutorialType.ToString()))
            {
                return true;
            }
            return false;
        }

        public bool isComplete(TutorialStep step)
        {
            return isCompleteLocal(step);
        }

        public void complete(TutorialStep step)
        {
            // Returns early when the type is already done locally, so no request is sent and the
            // stored callback is not run; NONE skips this check and is always sent.
            if (step != TutorialStep.NONE && isComplete(step))
                return;

            int tutorialType = (int)step;
            tutorialType /= 10000;

            Http req = new Http();
            req["tutorial"] = tutorialType.ToString();
            req.send("user/completeTutorial", "get", setClearTutorials);

            _curTutorialStep = TutorialStep.NONE;
        }

        public void setClearTutorials(Api.Response res)
        {
            // A missing response or list leaves the cache, the callback and _prm untouched.
            if (res == null || res.result == null || res.result.clearTutorials == null)
                return;

            int max = res.result.clearTutorials.Length;
            for (int i = 0; i < max; i++)
            {
                // Only adds types not already cached, so repeated server lists create no
                // duplicates.
                if (LocalCache.instance.m.doneTutorials.Contains(res.result.clearTutorials[i]) == false)
                {
                    string tutorialType = res.result.clearTutorials[i];
                    MonoConsole.log(tutorialType);
                    LocalCache.instance.m.doneTutorials.Add(tutorialType);
                }
            }
            // Saves even when nothing new was added.
            LocalCache.instance.save();
            if (_callback != null)
            {
                _callback(_prm);
            }
            _callback = null;
            _prm = null;
        }

        public void reset()
        {
            // Only the in-memory list is cleared; nothing is saved here, so the stored cache
            // changes only at the next save.
            LocalCache.instance.m.doneTutorials.Clear();
            LocalCache.instance.m.doneTutorials = new List<string>();
        }

        public bool isSimpleTutorial(TutorialStep step)
        {
            // The check ignores case, so any step whose name contains "ingame_" in any casing
            // counts as not simple.
            return !step.ToString().ToLower().Contains("ingame_");
        }

        private void _onCloseTutorial(BaseModel m)
        {
            if (m["step"] == null)
            {
                MonoConsole.error("tutorial step is null");
            }
            string step = m["step"].ToString();

            int re = -1;
            // A step name that is not a number leaves re at -1, which selects the enum-name branch
            // below.
            if (!Int32.TryParse(step, out re)) re = -1;
            if (0 <= re)
            {
                // A numeric step "3" becomes step 30000, and complete divides it back to type 3.
                TutorialStep stepTci = (TutorialStep)(re * 10000);
                complete(stepTci);
            }
            else
            {
                // Enum.Parse throws if the string names no TutorialStep member.
                TutorialStep stepTci = (TutorialStep)System.Enum.Parse(typeof(TutorialStep), step);
                complete(stepTci);
            }
        }

        public void StartTutorialStep(TutorialStep step)
        {
            _curTutorialStep = step;
        }

        public TutorialStep GetCurrentPlayingTutorial()
        {
            return _curTutorialStep;
        }

        public string findLanguage(int nStep, TutorialStep step)
        {
            // Text keys are the step value plus the line index, so step 30000 with nStep 2 looks
            // up "30002".
            int findKey = (int)step + nStep;
            return Languages.instance.findTutorial(findKey.ToString());
        }
    }
}
