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

        private bool bool_5;

        private DebugDataFrm debugDataFrm_0;

        private MainMenu _mmMain;

        private MenuItem _menuItem1;

        private MenuItem _menuItem2;

        private MenuItem _menuItem3;

        private MenuItem menuItem_3;

        private IContainer _components;

        private OpenFileDialog openFileDialog_0;

        private String string_0 = String.Empty;

        private String string_2 = String.Empty;

        private ContextMenuStrip cmDynamic;

        private Color color_0 = Color.ForestGreen;

        private SplitContainer splitContainer1;

        private SplitContainer splitContainer2;

        private PictureBox pbMainPic;

        private RichTextBox rtMain;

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

        private MenuItem _menuItem7;

        private SaveFileDialog saveFileDialog_0;

        private OpenFileDialog openFileDialog_1;

        private Panel panel1;

        private MenuItem _menuItem8;

        private MenuItem _menuItem9;

        private RichTextBox _rtfTemp;

        private StatusStrip statusStrip1;

        private string string_3 = String.Empty;

        private string string_4 = String.Empty;

        private string string_5 = String.Empty;

        private string string_6 = String.Empty;

        private string string_7 = String.Empty;

        private System.Windows.Forms.Timer timer_0;

        private MenuItem menuItem10;

        private MenuItem menuItem_8;

        private Label lblCurrentRoom;

        private Button btnPause;

        private MenuItem menuItem12;

        private SaveData _saveData;

        private MemoryStream _msSaveGame;

        private MemoryStream memoryStream_1 = new MemoryStream();

        private MenuItem menuItem13;

        private SaveFileDialog saveFileDialog_1;

        private PictureBox pbRoomThumb;

        private MenuItem menuItem14;

        private ToolTip toolTip_0;

        private object object_0;

        private bool bool_6;

        private Exit.Directions directions_0;

        private PictureBox pbOut;

        private PictureBox pbIn;

        private MenuItem menuItem15;

        private PictureBox pictureBox1;

        private PictureBox pictureBox2;

        private SaveData saveData_1;

        private MenuItem menuItem16;

        private FontDialog fontDialog1;

        private MenuItem menuItem_14;

        private MenuItem menuItem20;

        private AxWindowsMediaPlayer axWindowsMediaPlayer1;

        private AxWindowsMediaPlayer axSoundEffect;

        private AxWindowsMediaPlayer axRoomThumb;

        private AxWindowsMediaPlayer axBackgroundMusic;

        private bool bPlayEnded;

        private AxWindowsMediaPlayer axPlayerPortrait;

        private Panel panel2;

        private MenuItem menuItem26;

        private MenuItem _menuItem27;

        private Thread thread_0; 

        private Enum1 enum1_0;

        public event LiveTimer OnLiveTimerEvent;

        private List<RagsThread> list_0 = new List<RagsThread>();

        #endregion Fields
       

        #region Constructors

        public frmMain()
        {
            try
            {
                // Forcing en-US keeps number and date formatting the same on every machine. A
                // failure is ignored and the machine culture stays in place.
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            }
            catch { }
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Subscribed once here, so every background timer thread raises this same handler.
            OnLiveTimerEvent += OnLiveTimerHandler;
        }

        /// <summary>
        /// Loop body for one background timer thread. It wakes every 500 ms and fires the timer
        /// once the accumulated wait reaches TimerSeconds; it runs until bTerminate is set or an
        /// Invoke fails.
        /// </summary>
        public void RunTestThread(object data)
        {
            RagsThread ragsThread = data as RagsThread;
            
            int iCountPauseTimer = 0;
             
            // bTerminate is only read here, so a thread stops at most 500 ms after it is set, or
            // later if an Invoke is still running.
            while (!ragsThread.bTerminate ) 
            {
               Thread.Sleep(500);
               iCountPauseTimer += 500;
               
               // TimerSeconds is read on every pass, so a change takes effect on the next wake-up.
               // With TimerSeconds = 3 the timer fires after six 500 ms sleeps; with 0 or less it
               // fires on every wake-up.
               if (iCountPauseTimer >= ragsThread.CurTimer.TimerSeconds * 1000)
               {
                  // The counter is reset whether or not the timer is active, so an inactive timer
                  // still uses up its interval and is checked again one full period later.
                  iCountPauseTimer = 0;  
                  try
                   {
                     if (ragsThread.CurTimer.Active)
                     {
                        // Invoke marshals the call onto the UI thread, because the handler updates
                        // controls, and it blocks this thread until the handler returns.
                        Invoke(OnLiveTimerEvent, new object[] { ragsThread.CurTimer });
                     }
                   }
                  catch { break; /* exit thread*/ }
                  
               }
            }  
        }

        #endregion Constructors

        /// <summary>
        /// Runs on the UI thread. A null or non-Timer argument skips the timer logic but still
        /// refreshes the screen, clock, exits and fight animation.
        /// </summary>
        private void OnLiveTimerHandler(object livesTimer)
        {
            Timer timer = livesTimer as Timer;
            if (timer != null)
            {
                // The timer's actions run before the refreshes below, so the redraw shows their
                // results.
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
                bool_2 = true;
                bool_3 = false;
                string_1 = timer.Name;
                bool flag = this.RunTimer(timer);
                while (!flag)
                {
                    flag = this.RunTimer(timer);
                }
                if (game_0 == null)
                {
                    return;
                }
                if (this.debugDataFrm_0 != null)
                {
                    this.debugDataFrm_0.RefreshVars();
                }
                this.UpdateActionIcons();
                this.RefreshInventory();
                this.RefreshRoomObjects();
                this.method_30();
            }
            finally
            {
                bool_2 = false;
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

        /// <summary>
        /// Only the designer container is disposed here. The timer threads and the memory streams
        /// are not touched by this method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_components != null)
                {
                    _components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

    }
}
