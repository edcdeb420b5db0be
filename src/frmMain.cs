/*
 * Main game window: it holds the menus, lists, pictures, media players, dialogs and save or
 * restart state used by the rest of the class. Live timers run on worker threads through
 * RunTimerThread, one RagsThread each. Each worker counts time in half-second sleeps and, once a
 * timer's period has passed, calls Invoke on OnLiveTimerEvent so the tick runs on the UI thread.
 * The constructor wires that event to OnLiveTimerHandler. The handler runs the timer through
 * OnTimerElapsedHandler and then refreshes the controls, status bar and exit buttons;
 * bRunningTimer is true only while the timer body runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AxWMPLib;
using RagsLib;
using RagsLib.Objects;
using Timer = RagsLib.Timer;

namespace Rags
{
    public partial class frmMain : Form
    {
        #region Fields

        private bool positionsreset;

        private bool bBreakHere;

        private DebugDataFrm debugDataForm;

        private MainMenu _mmMain;

        private MenuItem menuItemFile;

        private MenuItem menuItemOpen;

        private MenuItem menuItemExit;

        private MenuItem menuItemSave;

        private IContainer _components;

        private OpenFileDialog openGameDialog;

        private String strEncryptionKey = String.Empty;

        private String strGameFilePath = String.Empty;

        private ContextMenuStrip cmDynamic;

        private Color objectNameColor = Color.ForestGreen;

        private SplitContainer splitContainer1;

        private SplitContainer splitContainer2;

        private PictureBox pbMainPic;

        private RichTextBox rtMain;

        /// <summary>
        /// Created once per form and reused, so numbers drawn in quick succession do not repeat the
        /// same time-based seed.
        /// </summary>
        private Random randomGenerator = new Random();

        private Label _label3;

        public ListBox lbCharacters;

        private Label _label2;

        private Label _label1;

        public ListBox lbRoomObjects;

        public ListBox lbInventory;

        private PictureBox picPlayer;

        private Panel panel4;

        private Panel _pnTextPanel;

        private SplitContainer scStatusBar;

        private SplitContainer splitContainer3;

        private SplitContainer splitContainer4;

        private SplitContainer splitContainer5;

        private PictureBox pbS;

        private PictureBox pbN;

        private PictureBox pbW;

        private PictureBox pbE;

        private PictureBox pbNW;

        private PictureBox pbSE;

        private PictureBox pbSW;

        private PictureBox pbNE;

        private PictureBox pbD;

        private PictureBox pbU;

        private MenuItem menuItemLoadSaved;

        private SaveFileDialog saveGameDialog;

        private OpenFileDialog openSavedGameDialog;

        private Panel panel1;

        private MenuItem menuItemHelp;

        private MenuItem menuItemAbout;

        private RichTextBox _rtfTemp;

        private StatusStrip statusStrip1;

        /// <summary>
        /// The debug window's position and size are kept as text and start empty until they are
        /// assigned.
        /// </summary>
        private string strDebugFrmTop = String.Empty;

        private string strDebugFrmLeft = String.Empty;

        private string strDebugFrmWidth = String.Empty;

        private string strDebugFrmHeight = String.Empty;

        private string strLastSavedState = String.Empty;

        private System.Windows.Forms.Timer updateTimer;

        private MenuItem menuItemOptions;

        private MenuItem menuItemCheckUpdates;

        private Label lblCurrentRoom;

        private Button btnPause;

        private MenuItem menuItemGame;

        private SaveData _saveData;

        private MemoryStream _msSaveGame;

        /// <summary>
        /// Created with the form, so it is never null, even before any game is loaded.
        /// </summary>
        private MemoryStream restartStream = new MemoryStream();

        private MenuItem menuItemTranscript;

        private SaveFileDialog saveTranscriptDialog;

        private PictureBox pbRoomThumb;

        private MenuItem menuItemQuickHelp;

        private ToolTip exitToolTip;

        private object selectedEnhancedChoice;

        private bool bCancelMove;

        private Exit.Directions moveDirection;

        private PictureBox pbOut;

        private PictureBox pbIn;

        private MenuItem menuItemResetPositions;

        private PictureBox roomActionsIcon;

        private PictureBox playerActionsIcon;

        private SaveData restartData;

        private MenuItem menuItemFont;

        private FontDialog fontDialog1;

        private MenuItem menuItemOverrideFont;

        private MenuItem menuItemGameInfo;

        private AxWindowsMediaPlayer axMainPicture;

        private AxWindowsMediaPlayer axSoundEffect;

        private AxWindowsMediaPlayer axRoomThumb;

        private AxWindowsMediaPlayer axBackgroundMusic;

        private bool bPlayEnded;

        private AxWindowsMediaPlayer axPlayerPortrait;

        private Panel panel2;

        private MenuItem menuItemDebugMain;

        private MenuItem menuItemDebugWindows;

        private Thread liveTimerThread; 

        private MenuTarget menuTarget;

        public event LiveTimer OnLiveTimerEvent;

        /// <summary>
        /// The worker threads are created from RagsThread objects held here; each one reads its own
        /// bTerminate flag.
        /// </summary>
        private List<RagsThread> ragsThreads = new List<RagsThread>();

        #endregion Fields
       

        #region Constructors

        /// <summary>
        /// Both UI and formatting culture are set to en-US for the thread that builds the form, so
        /// numbers and text are shown and parsed the same way on every machine. Any failure is
        /// swallowed so the form still loads.
        /// </summary>
        public frmMain()
        {
            try
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            }
            catch { }
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Without this subscription the event would have no handler, so Invoke in
            // RunTimerThread would throw; the catch there would then end the worker.
            OnLiveTimerEvent += OnLiveTimerHandler;
        }

        /// <summary>
        /// Entry point of a worker thread. data must be a RagsThread; otherwise the cast gives null
        /// and the first bTerminate check throws.
        /// </summary>
        public void RunTimerThread(object data)
        {
            RagsThread ragsThread = data as RagsThread;
            
            int iCountPauseTimer = 0;
             
            // bTerminate is checked every half second, so a stop request can take up to about 500
            // ms to end the thread.
            while (!ragsThread.bTerminate ) 
            {
               Thread.Sleep(500);
               iCountPauseTimer += 500;
               
               // TimerSeconds is read again on every pass, so a changed period applies to the next
               // tick. With TimerSeconds = 3, six sleeps reach 3000 and fire. A value of 0 or less
               // fires every 500 ms.
               if (iCountPauseTimer >= ragsThread.CurTimer.TimerSeconds * 1000)
               {
                  // The count is reset even when the timer is inactive, so an inactive timer just
                  // skips that tick and does not fire late.
                  iCountPauseTimer = 0;  
                  try
                   {
                     if (ragsThread.CurTimer.Active)
                     {
                        // Invoke blocks this worker until the handler finishes on the UI thread,
                        // so ticks from one timer never overlap. It throws once the form's handle
                        // is gone, and the catch then ends the loop.
                        Invoke(OnLiveTimerEvent, new object[] { ragsThread.CurTimer });
                     }
                   }
                  catch { break; /* exit thread*/ }
                  
               }
            }  
        }

        #endregion Constructors

        private void OnLiveTimerHandler(object livesTimer)
        {
            Timer timer = livesTimer as Timer;
            // A non-Timer argument skips the timer run, but the refreshes below still happen.
            if (timer != null)
            {
                OnTimerElapsedHandler(timer);
            }
            RefreshControls();
            RefreshStatusBar();
            RefreshExitButtons();
            UpdateFightAnimation();
        }

        /// <summary>
        /// Runs one turn of a live timer the way RunTimers runs the turn timers: RunTimer is
        /// repeated while a CT_ResetTimer asks for it, then the lists are refreshed.
        /// </summary>
        private void OnTimerElapsedHandler(Timer timer)
        {
            try
            {
                // bResetTimer is cleared before the first run, so a reset request left over from
                // an earlier run cannot cause an extra repeat.
                bRunningTimer = true;
                bResetTimer = false;
                strCurrentTimer = timer.Name;
                bool timerDone = this.RunTimer(timer);
                while (!timerDone)
                {
                    timerDone = this.RunTimer(timer);
                }
                // When the timer's actions leave no loaded game, the list and icon refreshes are
                // skipped. The finally block still clears bRunningTimer.
                if (loadedGame == null)
                {
                    return;
                }
                if (this.debugDataForm != null)
                {
                    this.debugDataForm.RefreshVars();
                }
                this.UpdateActionIcons();
                this.RefreshInventory();
                this.RefreshRoomObjects();
                this.RefreshCharacterListSilently();
            }
            finally
            {
                // This runs on every exit path, including exceptions from RunTimer. Without it, a
                // failed tick would leave bRunningTimer set.
                bRunningTimer = false;
            }
        }

        /// <summary>
        /// No fight code exists; each live tick repaints the main picture at once, so its layered
        /// pictures show what the timer changed.
        /// </summary>
        private void UpdateFightAnimation()
        {
            this.pbMainPic.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // _components holds the designer-created components. It is disposed only on an
                // explicit Dispose, not during finalization.
                if (_components != null)
                {
                    _components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

    }
}
