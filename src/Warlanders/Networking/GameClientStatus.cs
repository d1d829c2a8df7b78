/*
 * Tracks whether the player is still present and connected, and drives the prompts that follow
 * from that. It stays disabled until StartGameFlow reports all startup tasks done. After that,
 * updatePerSec runs about once a second as a state machine: idle time raises an "are you here"
 * prompt, an unanswered prompt leads to the disconnected state, and that state or a connection
 * error shows a modal whose button reloads the game. While waiting for input it also periodically
 * sends the player's online time as a NodeUpdate command.
 */
using System;
using UnityEngine;
using System.Collections;
using SimpleJSON;
using GarnoVik.Loading;
using UnityEngine.UI;

namespace Warlanders.Networking
{
	public class GameClientStatus : MonoBehaviour
	{
		/// <summary>
		/// Declaration order matters: setState compares the byte values and ignores any state not
		/// greater than the current one, so connectionError can follow disconected but not the
		/// reverse.
		/// </summary>
		public enum State : byte
		{
			waitForUserInput,
            questionUserHere,
            waitUserAnswerHere,
			disconected,
            connectionError
		}

        public event Action<State> OnGameClientStatusChanged;
        public event Action OnGameClientIsAboutToDisconnect;

        /// <summary>
        /// Start of the idle window while no touch has been recorded, and later the deadline for
        /// answering the presence prompt.
        /// </summary>
        private double timerCT;
	    /// <summary>
	    /// Time in seconds at which the next online-time NodeUpdate is due.
	    /// </summary>
	    private double setOnlineCt;
        /// <summary>
        /// While true, the disconnect transition is held back, up to the five-second cap in
        /// waitFramesThenDisconect.
        /// </summary>
        private bool waitForDisconnect;

	    /// <summary>
	    /// Set by prepareForReload; in the disconected state it makes each update reload the game
	    /// instead of showing the disconnect modal.
	    /// </summary>
	    private bool willReload;

	    private float secCount;
	    /// <summary>
	    /// Countdown until the disconnect or error modal is shown again; setState zeroes it so the
	    /// first modal appears on the next update.
	    /// </summary>
	    private float refreshInterval;
	    private State state;

        public void Awake()
        {
            OnGameClientStatusChanged = null;
            OnGameClientIsAboutToDisconnect = null;
            state = State.waitForUserInput;
            this.timerCT = setOnlineCt = 0;
            // setup runs whenever the reported done count equals the total.
            SingletonMono<StartGameFlow>.Instance.OnTaskCountChanged += (taskDoneCount,totalTasksToDoCount) =>
            {
                if (taskDoneCount == totalTasksToDoCount)
                {
                    setup();
                }
            };
            // Disabled so Update does nothing until setup or a connection error enables it.
            this.enabled = false;
        }

        private void setup()
        {
            // Both timers start from the same moment: the idle window from now, and the first
            // online update one refresh interval later.
            double timeNowSec = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
            this.timerCT = timeNowSec;
            setOnlineCt = timeNowSec + Constants.ONLINE_TIME_REFRESH_INTERVAL;
            // The coroutine and Update both call updatePerSec, each about once a second; the
            // coroutine's calls begin only after a five-second delay.
            StartCoroutine(updatePerSecCo());
            this.enabled = true;
        }

	    private IEnumerator updatePerSecCo()
	    {
	        yield return new WaitForSeconds(5f);
	        while (true)
	        {
	            yield return new WaitForSeconds(1f);
	            updatePerSec();
	        }
	    }

		private void Update()
		{
		    // Frame time accumulates until at least one second has built up; the fraction over one
		    // second is dropped on reset.
		    secCount += Time.deltaTime;
		    if (secCount >= 1f)
		    {
		        updatePerSec();
		        secCount = 0f;
		    }
		}

	    private void updatePerSec()
	    {
            switch (state)
            {
                case GameClientStatus.State.waitForUserInput:
                    double lastGameTouchTS = SingletonMono<TouchController>.Instance.getLastGameTouchTS();
                    // Idle deadline is the last touch plus AUTO_ARE_YOU_HERE_SEC, or timerCT plus
                    // it before any touch; with a last touch at 1000 s and a setting of 300 s, the
                    // prompt is due at 1300 s.
                    double questionStartTS = (lastGameTouchTS > 0 ? lastGameTouchTS : timerCT) + Constants.AUTO_ARE_YOU_HERE_SEC;
                    if (SingletonMono<GlobalTimePlanner>.Instance.isComplete(questionStartTS))
                    {
                        setState(State.questionUserHere);
                    }

                    // A negative remaining time means setOnlineCt has passed, so the next due time
                    // is pushed one interval ahead before sending.
                    double timeleftOnline = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(setOnlineCt);
                    if (timeleftOnline < 0)
                    {
                        setOnlineCt = (int) SingletonMono<GlobalTimePlanner>.Instance.nowSec() + Constants.ONLINE_TIME_REFRESH_INTERVAL;
                        double sessionEndTime = (int) SingletonMono<GlobalTimePlanner>.Instance.nowSec() + Constants.ONLINE_TIME_REFRESH;
                        Point pos = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
                        // "i" carries the player ID, "m" the map cell as strings, and "n"."o" the
                        // session end, now plus ONLINE_TIME_REFRESH in whole seconds; SimpleJSON
                        // creates the nested objects on first assignment.
                        JSONNode sioNotification = JSONNode.Parse("{}").AsObject;
                        sioNotification["i"] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
                        sioNotification["m"]["x"] = pos.x.ToString();
                        sioNotification["m"]["y"] = pos.y.ToString();
                        sioNotification["n"]["o"] = sessionEndTime.ToString();
                        Client.emitCmd(CMD.NodeUpdate, sioNotification.ToString());
                    }
                    break;
                case GameClientStatus.State.questionUserHere:
                    string modalPanelTitle = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_ARE_YOU_HERE_TITLE_TEXT);
                    string modalPanelMessage = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_ARE_YOU_HERE_BODY_TEXT);
                    string modalPanelYesBtnText = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_ARE_YOU_HERE_BTN_TEXT);
                    // The yes button records a touch at the current time so the idle window
                    // restarts from it, and assigns state directly, bypassing setState's
                    // forward-only check.
                    SingletonMono<ModalPanel>.Instance.Choice(modalPanelTitle, modalPanelMessage, modalPanelYesBtnText, delegate
                    {
                        SingletonMono<TouchController>.Instance.setLastGameTouchTS(SingletonMono<GlobalTimePlanner>.Instance.nowSec());
                        state = State.waitForUserInput;

                    }, false);
                    // The prompt is shown once: the answer deadline is AUTO_DISCONECT_SEC from
                    // now, and the state moves on at once so later updates only check that
                    // deadline.
                    timerCT = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + Constants.AUTO_DISCONECT_SEC;
                    setState(State.waitUserAnswerHere);
                    break;
                case GameClientStatus.State.waitUserAnswerHere:
                    if (SingletonMono<GlobalTimePlanner>.Instance.isComplete(this.timerCT))
                    {
                        // Reaching the deadline starts the delayed disconnect rather than changing
                        // the state immediately.
                        setState(State.disconected);
                    }
                    break;
                case GameClientStatus.State.disconected:
                    if (willReload)
                    {
                        SingletonMono<StartGameFlow>.Instance.reload();
                    }
                    else
                    {
                        // The countdown drops by the frame delta on each call; when it reaches
                        // zero the modal is shown again and the countdown restarts at 3.
                        refreshInterval -= Time.deltaTime;
                        if (refreshInterval <= 0)
                        {
                            refreshInterval = 3f;

                            // The event system is reactivated so the modal's button can receive
                            // input.
                            if (!SingletonMono<GarnoVik.Loading.StartGameFlow>.Instance.eventSystemGo.activeSelf)
                            {
                                SingletonMono<GarnoVik.Loading.StartGameFlow>.Instance.eventSystemGo.SetActive(true);
                            }
							// Stopping coroutines ends the per-second coroutine, leaving Update as
							// the only caller of updatePerSec from here on.
							StopAllCoroutines();
                            string disconnectTitle = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_DISCONNECT_TITLE_TEXT);
                            string disconnectMessage = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_DISCONNECT_BODY_TEXT);
                            string disconnectYesBtnText = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_DISCONNECT_BTN_TEXT);
                            SingletonMono<ModalPanel>.Instance.Choice(disconnectTitle, disconnectMessage, disconnectYesBtnText, delegate ()
                            {
                                SingletonMono<StartGameFlow>.Instance.reload();
                            }, false);
                        }
                    }
                    break;
                case GameClientStatus.State.connectionError:
                    refreshInterval -= Time.deltaTime;
                    if (refreshInterval <= 0)
                    {
                        refreshInterval = 3f;

                        if (!SingletonMono<GarnoVik.Loading.StartGameFlow>.Instance.eventSystemGo.activeSelf)
                        {
                            SingletonMono<GarnoVik.Loading.StartGameFlow>.Instance.eventSystemGo.SetActive(true);
                        }
						StopAllCoroutines();
                        string errorTitle = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_CONNECTION_ERROR_TITLE_TEXT);
                        string errorMessage = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_CONNECTION_ERROR_BODY_TEXT);
                        string errorYesBtnText = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_CONNECTION_ERROR_BTN_TEXT);
                        SingletonMono<ModalPanel>.Instance.Choice(errorTitle, errorMessage, errorYesBtnText, delegate ()
                        {
                            SingletonMono<StartGameFlow>.Instance.reload();
                        }, false);
                    }
                    break;
            }
	    }

        public void setState(State newState)
	    {
            if (newState <= state) return; // newState value has to be > oldStateValue

            if (newState == State.connectionError)
            {
                // A connection error can arrive before setup, so the component is enabled here so
                // that Update shows the error modal.
                this.enabled = true;
            }
            if (newState == State.disconected)
	        {
	            // Subscribers are warned first; the state itself changes only when the wait
	            // coroutine ends, so isDisconected returns false until then.
	            if (OnGameClientIsAboutToDisconnect != null) OnGameClientIsAboutToDisconnect();
                StartCoroutine(waitFramesThenDisconect(3));
	        }
	        else
	        {
	            state = newState;
                if (OnGameClientStatusChanged != null) OnGameClientStatusChanged(newState);
	        }
            refreshInterval = 0;
        }

	    private IEnumerator waitFramesThenDisconect(int waitFrames)
	    {
	        GameApplication app = SingletonMono<GameApplication>.Instance;
	        float maxSec = 5f;
	        // Waits at least waitFrames frames, longer while a purchase is in progress or
	        // waitForDisconnect is set, but stops after about five seconds of frame time; with 3
	        // frames and nothing pending, the loop yields three times and then exits.
	        while ((waitFrames-- > 0 || app.isPurchasing() || this.waitForDisconnect) && maxSec > 0)
	        {
	            maxSec -= Time.deltaTime;
	            yield return null;
	        }
	        setDisconected();
	    }

	    private void setDisconected()
	    {
	        // Enabling makes sure Update runs, so the disconected branch of updatePerSec shows its
	        // modal or reloads.
	        this.enabled = true;
	        state = State.disconected;
            if (OnGameClientStatusChanged != null) OnGameClientStatusChanged(state);
	    }
        
	    void OnDestroy()
	    {
	        OnGameClientStatusChanged = null;
	        OnGameClientIsAboutToDisconnect = null;
	    }

	    public void prepareForReload()
	    {
	        // StopAllCoroutines runs before setState so the wait coroutine that setState starts
	        // survives; when it finishes, the next update sees willReload and reloads.
	        willReload = true;
	        StopAllCoroutines();
	        setState(State.disconected);
	    }

        public void setWaitForDisconnect(bool wait)
	    {
	        waitForDisconnect = wait;
	    }

	    public bool isDisconected()
	    {
	        return state == State.disconected;
	    }
	}
}
