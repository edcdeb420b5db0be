using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AxWMPLib;
using RagsLib;
using Timer = RagsLib.Timer;

namespace Rags
{
    public partial class frmMain : Form
    {
        #region Fields

        private bool _bACTIVE;

        private bool _bSTANDALONE;

        private DebugDataFrm _debugDataFrm;

        private MainMenu _mmMain;

        private MenuItem _menuItem1;

        private MenuItem _menuItem2;

        private MenuItem _menuItem3;

        private MenuItem _menuItem4;

        private IContainer _components;

        private OpenFileDialog _ofdLoad;

        private String _sApplicationPath = String.Empty;

        private String _sTemp1 = String.Empty;

        private ContextMenuStrip _cmsMain;

        private Color _clrTextColor = Color.ForestGreen;

        private SplitContainer _split1;

        private SplitContainer _split2;

        private PictureBox _pbMainPic;

        private RichTextBox _rtbMain;

        private Random _rnd = new Random();

        private Label _label3;

        public ListBox lbCharacters;

        private Label _label2;

        private Label _label1;

        public ListBox lbRoomObjects;

        public ListBox lbInventory;

        private PictureBox _pbPlayer;

        private Panel panel4;

        private Panel _pnTextPanel;

        private SplitContainer _scStatusBar;

        private SplitContainer _split3;

        private SplitContainer _split4;

        private SplitContainer _split5;

        private PictureBox _pbS;

        private PictureBox _pbN;

        private PictureBox _pbW;

        private PictureBox _pbE;

        private PictureBox _pbNW;

        private PictureBox _pbSE;

        private PictureBox _pbSW;

        private PictureBox _pbNE;

        private PictureBox _pbD;

        private PictureBox _pbUp;

        private MenuItem _menuItem7;

        private SaveFileDialog _sfdSaveGame;

        private OpenFileDialog _ofdLoadGame;

        private Panel panel1;

        private MenuItem _menuItem8;

        private MenuItem _menuItem9;

        private RichTextBox _rtfTemp;

        private StatusStrip _stsStatusBar;

        private string _sTemp2 = String.Empty;

        private string _sTemp3 = String.Empty;

        private string _sTemp4 = String.Empty;

        private string _sTemp5 = String.Empty;

        private string _sTemp6 = String.Empty;

        private System.Windows.Forms.Timer _tmrMain;

        private MenuItem menuItem10;

        private MenuItem _menuItem11;

        private Label lblCurrentRoom;

        private Button btnPause;

        private MenuItem menuItem12;

        private SaveData _saveData;

        private MemoryStream _msSaveGame;

        private MemoryStream _msBuffer = new MemoryStream();

        private MenuItem menuItem13;

        private SaveFileDialog _sfdSaveFile;

        private PictureBox pbRoomThumb;

        private MenuItem menuItem14;

        private ToolTip _ttpToolTip;

        private object _oContext;

        private bool _bNewGame;

        private Exit.Directions _enumLastDirection;

        private PictureBox pbOut;

        private PictureBox pbIn;

        private MenuItem menuItem15;

        private PictureBox pictureBox1;

        private PictureBox pictureBox2;

        private SaveData _oromData;

        private MenuItem menuItem16;

        private FontDialog _fontDialog;

        private MenuItem menuItem17;

        private MenuItem menuItem20;

        private AxWindowsMediaPlayer axWindowsMediaPlayer1;

        private AxWindowsMediaPlayer axSoundEffect;

        private AxWindowsMediaPlayer axRoomThumb;

        private AxWindowsMediaPlayer axBackgroundMusic;

        private bool _bMediaFlag;

        private AxWindowsMediaPlayer axPlayerPortrait;

        private Panel panel2;

        private MenuItem menuItem26;

        private MenuItem _menuItem27;

        private Thread _liveThread; 

        private Enum1 _enumState;

        public event LiveTimer OnLiveTimerEvent;

        private List<RagsThread> _ragsThreads = new List<RagsThread>();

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
            DisplayCurrentDateAndTime();
            DrawExitView();
            UpdateFightAnimation();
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
