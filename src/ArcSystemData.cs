/*
 * Exposes arc-welding state kept in RAPID data and controller configuration, and every instance
 * shares one static controller connection, one set of RAPID data handles and one set of lookup
 * tables under a reference count. The constructor creates any missing handles, builds the welding
 * robot and unit tables and reads the blocking signal names. For the first live instance it also
 * subscribes to changes of the active robot, the active system and the blocking inputs, and
 * Dispose releases everything once the last instance goes. Most accessors turn the active welding
 * robot, named by ActiveWeldIRB, into a task row through nLoctaskID and pair it with a 1-based
 * welding system number to read or write RAPID arrays. Most failures are handed to exception
 * handlers, and if the handler returns, the method falls back to a default such as 0, false, 1,
 * null or an empty string.
 */
namespace DRAVEVIO.Robotics.Processes.Arc
{
    using System;
    using DRAVEVIO.Robotics.Controllers;
    using DRAVEVIO.Robotics.Dcl;
    using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;
    using DRAVEVIO.Robotics.Controllers.MotionDomain;
    using DRAVEVIO.Robotics.Controllers.RapidDomain;
    using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
    using DRAVEVIO.Robotics.Tps.Resources;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;

    /// <summary>
    /// Reads and writes Arcware data from RAPID.
    /// </summary>
    public class ArcSystemData : IDisposable
    {
        /// <summary>
        /// Fixed I/O signal names that the Signal* properties hand out unchanged, so callers can
        /// look the signals up themselves; nothing in this class reads or writes these signals.
        /// </summary>
        private const string GAS = "soAwManGasOn";
        private const string WIREFEED_FWD = "soAwManFeedFwd";
        private const string WIREFEED_REV = "soAwManFeedRev";
        private const string WIREFEED_STICKOUT = "soAwManFeed15mm";
        private const string ANALOG_INPUT_VOLTAGE = "siAwWeldVolt";
        private const string ANALOG_INPUT_CURRENT = "siAwWeldCurr";
        private const string SENSOR_ON_OFF = "soAwSensor";
        private const string SENSOR_VALUES = "soAwSensorValues";

        /// <summary>
        /// Multipliers ConvertToSI applies to reach millimetre-based values, with speeds in mm/s
        /// and lengths in mm. For example 3 m/min × 16.666... = 50 mm/s, and 100 ipm × 0.42333... =
        /// 42.33 mm/s. Inside ConvertToSI the bare names bind to these constants, because the
        /// ConversionUnit members of the same names need their enum prefix.
        /// </summary>
        private const double m_s = 1000d;
        private const double m_min = 16.666666666666668;
        private const double mm_min = 0.016666666666666666;
        private const double mm_s = 1d;
        private const double ipm = 0.42333333333333334;
        /// <summary>
        /// Length multipliers in the same scheme: 0.5 m × 1000 = 500 mm, and 2 inch × 25.4 = 50.8
        /// mm.
        /// </summary>
        private const double m = 1000d;
        private const double mm = 1d;
        private const double inch = 25.4;
        private const double cm_min = 0.16666666666666666;

        private const string CAB_TASKS = "/CONFIG/SYS/CAB_TASKS";
        private const string MECHANICAL_UNIT_GROUP = "/CONFIG/SYS/MECHANICAL_UNIT_GROUP";

        private int[] indexes = new int[1];

        #region DataMembers
        /// <summary>
        /// Per-instance flag, so each object lowers the shared _refCount at most once, whichever of
        /// Dispose and the finalizer comes first.
        /// </summary>
        bool _disposed = false;
        /// <summary>
        /// Number of live instances. Shared objects are created while it rises from zero and are
        /// released only when Dispose brings it back to zero.
        /// </summary>
        static int _refCount = 0;

        /// <summary>
        /// Every field from here on is static: all instances share one controller connection, one
        /// set of RAPID data handles and one set of lookup tables, and the constructor creates only
        /// the ones that are still null.
        /// </summary>
        private static ArcDclWrapper _arcDclWrapper;
        /// <summary>
        /// Two-dimensional aw_sys_func_int array, read by ReadAwSysFunc at [task index, system
        /// number], both counted from 1.
        /// </summary>
        private static RapidData _rdAwFunc;
        /// <summary>
        /// Increment arrays that the GetIncr and SetIncr pairs address as [active robot's
        /// nLoctaskID, system number]; their elements are RAPID num values.
        /// </summary>
        private static RapidData _rdIncrWeldspeed;
        private static RapidData _rdIncrWirefeed;
        private static RapidData _rdIncrDistance;
        private static RapidData _rdIncrVoltage;
        private static RapidData _rdIncrControl;
        private static RapidData _rdIncrCurrent;
        /// <summary>
        /// Per-robot bool arrays addressed by the task's nLoctaskID alone, so each robot has one
        /// flag that covers all of its welding systems.
        /// </summary>
        private static RapidData _rdBlockWelding;
        private static RapidData _rdBlockWeaving;
        private static RapidData _rdBlockTracking;
        private static RapidData _rdBlockAll;
        /// <summary>
        /// Signal names read once by GetBlockingSignals, laid out [task index - 1][system - 1] for
        /// 4 tasks by 3 systems; the weaving and tracking tables below have the same shape.
        /// </summary>
        private static string[][] _blockSysSignalWelding = new string[][] { new string[3], new string[3], new string[3], new string[3] };
        private static string[][] _blockSysSignalWeaving = new string[][] { new string[3], new string[3], new string[3], new string[3] };
        private static string[][] _blockSysSignalTracking = new string[][] { new string[3], new string[3], new string[3], new string[3] };
        /// <summary>
        /// Inputs currently subscribed for the active robot and its selected system;
        /// SubscribeToBlockingSignals replaces them only when the name for that pair is empty or
        /// differs from the name of the held input.
        /// </summary>
        private static Signal _diBlockWelding = null;
        private static Signal _diBlockWeaving = null;
        private static Signal _diBlockTracking = null;
        /// <summary>
        /// Set once the three name tables are filled, so later constructors skip the RAPID reads.
        /// Dispose does not clear it, so the names are kept across a full teardown.
        /// </summary>
        private static bool _blockSysSignalsChecked = false;
        /// <summary>
        /// Per-task array read by GetSelectedSystem(MechanicalUnit). The two handles below are kept
        /// for their ValueChanged events, while the parameterless readers fetch the same variables
        /// through the DCL wrapper instead.
        /// </summary>
        private static RapidData _rdActWeldSys;
        private static RapidData _rdActiveWeldIRB;
        private static RapidData _rdActWeldSystem;
        /// <summary>
        /// AwSysData type, looked up once by GetAwSysFuncFieldValue and reused for every later
        /// field lookup.
        /// </summary>
        private static Type _awSysType;
        /// <summary>
        /// Masking tables stored by AddMaskingRule at [task index - 1][system - 1]; entries stay
        /// null until a rule is added, and Dispose does not clear them.
        /// </summary>
        private static Hashtable[][] _maskingRules = new Hashtable[][] { new Hashtable[3], new Hashtable[3], new Hashtable[3], new Hashtable[3] };
        private static DRAVEVIO.Robotics.Controllers.Controller _controller;
        /// <summary>
        /// Records whether either multirobot option is present, before the welding robot count is
        /// taken into account; only MrsArcOptionInstalled sets it.
        /// </summary>
        private static bool _mrsOption = false;
        /// <summary>
        /// Cached result of ArcSensorOptionInstalled, plus the flag that says the result has been
        /// computed.
        /// </summary>
        private static bool _arcSensorOption = false;
        private static bool _arcSensorOptionChecked = false;
        /// <summary>
        /// Cache built by GetWeldingRobots. These units are disposed at final teardown, while units
        /// of other robots are disposed as soon as they are ruled out.
        /// </summary>
        private static MechanicalUnit[] _weldingRobots = null;
        /// <summary>
        /// Maps a robot name from configuration to the tAwSys_N task that marks it as a welder;
        /// GetWeldingRobots uses it to pick units and WirefeedBwdEnabled uses it to find the task.
        /// </summary>
        private static Hashtable _htWeldingRobotNames = null;
        /// <summary>
        /// Maps a task name to its welding MechanicalUnit; this is the table GetWeldingRobot uses
        /// when resolving ActiveWeldIRB.
        /// </summary>
        private static Hashtable _mArcHT = null;
        /// <summary>
        /// Maps a task name to an array of 3 Awsysunit entries, one per welding system, and is
        /// filled by GetUnitsConfig.
        /// </summary>
        private static Hashtable _htUnits = null;
        private static List<string> _weldingTasks = null;
        /// <summary>
        /// Guards construction and disposal so reference counting and the lazy creation of shared
        /// objects do not interleave between threads; the other methods do not take this lock.
        /// </summary>
        private static object _lockObj = new object();

        /// <summary>
        /// These three properties read through the shared controller, so they may only be used
        /// while an instance is alive and _controller is set.
        /// </summary>
        private MotionSystem _MotionSystem
        {
            get { return _controller.MotionSystem; }
        }

        private Rapid _Rapid
        {
            get { return _controller.Rapid; }
        }

        private ConfigurationDatabase _Configuration
        {
            get { return _controller.Configuration; }
        }

        #endregion

        #region Constructors/Destructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ArcSystemData()
        {
            // If anything below throws, the catch calls Dispose, which lowers the count raised
            // here and, when this was the only instance, releases whatever was already created
            // before the exception goes to the handler.
            try
            {
                lock (_lockObj)
                {
                    // Raised before any other work, so the Dispose in the catch always has a
                    // matching increment to undo.
                    _refCount++;

                    // Each shared object is created only if it is still null, so later instances
                    // reuse the first one's controller and handles instead of opening new ones.
                    if (null == _controller)
                    {
                        _controller = new DRAVEVIO.Robotics.Controllers.Controller();
                    }

                    if (_arcDclWrapper == null)
                    {
                        _arcDclWrapper = new ArcDclWrapper();
                    }

                    if (null == _rdAwFunc)
                    {
                        // Per-task, per-system record that ReadAwSysFunc parses into AwSysData.
                        _rdAwFunc = this._Rapid.GetRapidData("aw_sys_func_int");
                    }

                    if (null == _rdIncrWeldspeed)
                    {
                        _rdIncrWeldspeed = this._Rapid.GetRapidData("iweldspeed_incr");
                    }
                    if (null == _rdIncrWirefeed)
                    {
                        _rdIncrWirefeed = this._Rapid.GetRapidData("iwirefeed_incr");
                    }
                    if (null == _rdIncrDistance)
                    {
                        _rdIncrDistance = this._Rapid.GetRapidData("idistance_incr");
                    }
                    if (null == _rdIncrVoltage)
                    {
                        _rdIncrVoltage = this._Rapid.GetRapidData("ivoltage_incr");
                    }
                    if (null == _rdIncrControl)
                    {
                        _rdIncrControl = this._Rapid.GetRapidData("icontrol_incr");
                    }
                    if (null == _rdIncrCurrent)
                    {
                        _rdIncrCurrent = this._Rapid.GetRapidData("icurrent_incr");
                    }
                    if (null == _rdBlockWelding)
                    {
                        _rdBlockWelding = this._Rapid.GetRapidData("BlockWeldingInt");
                    }
                    if (null == _rdBlockWeaving)
                    {
                        _rdBlockWeaving = this._Rapid.GetRapidData("BlockWeavingInt");
                    }
                    if (null == _rdBlockTracking)
                    {
                        _rdBlockTracking = this._Rapid.GetRapidData("BlockTrackingInt");
                    }
                    if (null == _rdBlockAll)
                    {
                        _rdBlockAll = this._Rapid.GetRapidData("BlockAllInt");
                    }
                    if (null == _rdActWeldSys)
                    {
                        _rdActWeldSys = this._Rapid.GetRapidData("nActWeldSys");
                    }
                    if (null == _rdActiveWeldIRB)
                    {
                        _rdActiveWeldIRB = this._Rapid.GetRapidData("ActiveWeldIRB");
                    }
                    if (null == _rdActWeldSystem)
                    {
                        _rdActWeldSystem = this._Rapid.GetRapidData("nActWeldSystem");
                    }

                    // Order matters here. GetUnitsConfig builds the welding robot cache through
                    // GetWeldingRobots, which MrsArcOptionInstalled then reuses, and the blocking
                    // name tables must exist before SubscribeToBlockingSignals indexes them. Each
                    // of the four returns at once when an earlier instance has already done its
                    // work.
                    GetUnitsConfig();
                    MrsArcOptionInstalled();
                    ArcSensorOptionInstalled();
                    GetBlockingSignals();

                    // Subscriptions are made only by the first live instance, so each handler is
                    // attached once. That instance becomes the sender of WeldingRobotChanged and
                    // WeldingSystemChanged for everyone listening to the static events.
                    if (_refCount == 1)
                    {
                        SubscribeToActiveWeldIRB();
                        SubscribeToActiveWeldSystem();
                        SubscribeToBlockingSignals();
                    }
                }
            }
            catch(Exception ex)
            {
                // Dispose marks this object disposed, so neither a later Dispose call nor the
                // finalizer lowers the count a second time.
                this.Dispose();
                ExceptionHandler.ReThrowException(this, "ArcSystemData cstor", ex);
            }
        }

        /// <summary>
        /// Runs only when Dispose was never called, because Dispose suppresses finalization; it
        /// then still gives back this instance's share of the count.
        /// </summary>
        ~ArcSystemData()
        {
            Dispose(false);
        }


        /// <summary>
        /// The disposing flag does not change what happens: both paths take the lock, lower the
        /// count, and release the shared objects when the count reaches zero.
        /// </summary>
        private void Dispose(bool disposing)
        { 
            lock (_lockObj)
            {
                if (!_disposed)
                {
                    try
                    {
                        _refCount--;

                        // Clamping at zero stops a later increment from reaching only zero instead
                        // of one, which would keep the next first instance from subscribing.
                        if (_refCount <= 0)
                        {
                            _refCount = 0;

                            // Welding units are released before the controller that supplied them.
                            if (null != _weldingRobots)
                            {
                                foreach (MechanicalUnit mu in _weldingRobots)
                                {
                                    mu.Dispose();
                                }
                                _weldingRobots = null;
                            }

                            if (_arcDclWrapper != null)
                            {
                                _arcDclWrapper.Dispose();
                                _arcDclWrapper = null;
                            }

                            // Each blocking input is unhooked from BlockingSignalsChanged before
                            // it is disposed, then cleared so the next SubscribeToBlockingSignals
                            // call starts fresh.
                            if (_diBlockWelding != null)
                            {
                                _diBlockWelding.Changed -= new SignalChangedEventHandler(this.BlockingSignalsChanged);
                                _diBlockWelding.Dispose();
                                _diBlockWelding = null;
                            }
                            if (_diBlockWeaving != null)
                            {
                                _diBlockWeaving.Changed -= new SignalChangedEventHandler(this.BlockingSignalsChanged);
                                _diBlockWeaving.Dispose();
                                _diBlockWeaving = null;
                            }
                            if (_diBlockTracking != null)
                            {
                                _diBlockTracking.Changed -= new SignalChangedEventHandler(this.BlockingSignalsChanged);
                                _diBlockTracking.Dispose();
                                _diBlockTracking = null;
                            }
                            if (_rdAwFunc != null)
                            {
                                _rdAwFunc.Dispose();
                                _rdAwFunc = null;
                            }
                            if (_rdIncrDistance != null)
                            {
                                _rdIncrDistance.Dispose();
                                _rdIncrDistance = null;
                            }
                            if (_rdIncrVoltage != null)
                            {
                                _rdIncrVoltage.Dispose();
                                _rdIncrVoltage = null;
                            }
                            if (_rdIncrWeldspeed != null)
                            {
                                _rdIncrWeldspeed.Dispose();
                                _rdIncrWeldspeed = null;
                            }
                            if (_rdIncrWirefeed != null)
                            {
                                _rdIncrWirefeed.Dispose();
                                _rdIncrWirefeed = null;
                            }
                            if (_rdIncrControl != null)
                            {
                                _rdIncrControl.Dispose();
                                _rdIncrControl = null;
                            }
                            if (_rdIncrCurrent != null)
                            {
                                _rdIncrCurrent.Dispose();
                                _rdIncrCurrent = null;
                            }
                            if (_rdBlockWelding != null)
                            {
                                _rdBlockWelding.Dispose();
                                _rdBlockWelding = null;
                            }
                            if (_rdBlockWeaving != null)
                            {
                                _rdBlockWeaving.Dispose();
                                _rdBlockWeaving = null;
                            }
                            if (_rdBlockTracking != null)
                            {
                                _rdBlockTracking.Dispose();
                                _rdBlockTracking = null;
                            }
                            if (_rdBlockAll != null)
                            {
                                _rdBlockAll.Dispose();
                                _rdBlockAll = null;
                            }
                            if (_rdActWeldSys != null)
                            {
                                _rdActWeldSys.Dispose();
                                _rdActWeldSys = null;
                            }
                            // The two handles that carry events drop their ValueChanged handlers
                            // before they are disposed.
                            if (_rdActiveWeldIRB != null)
                            {
                                _rdActiveWeldIRB.ValueChanged -= new DataValueChangedEventHandler(OnActiveWeldIRBChanged);
                                _rdActiveWeldIRB.Dispose();
                                _rdActiveWeldIRB = null;
                            }
                            if (_rdActWeldSystem != null)
                            {
                                _rdActWeldSystem.ValueChanged -= new DataValueChangedEventHandler(OnActiveWeldSystemChanged);
                                _rdActWeldSystem.Dispose();
                                _rdActWeldSystem = null;
                            }
                            // The controller is disposed last, after every object obtained from
                            // it.
                            if (_controller != null)
                            {
                                _controller.Dispose();
                                _controller = null;
                            }

                            // Clearing these tables makes the next first instance rebuild them
                            // through GetUnitsConfig and GetWeldingRobots; the option results,
                            // signal names and masking rules are kept.
                            _htWeldingRobotNames = null;
                            _mArcHT = null;
                            _htUnits = null;
                            _weldingTasks = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        // After a failure partway through, the remaining references are dropped
                        // without being disposed, so the next constructor creates fresh objects
                        // instead of reusing half-released ones.
                        ExceptionHelp.TraceHandledSystemExceptions(this, "Dispose", ex);
                        _arcDclWrapper = null;
                        _controller = null;
                        _diBlockWelding = null;
                        _diBlockWeaving = null;
                        _diBlockTracking = null;
                        _rdAwFunc = null;
                        _rdIncrDistance = null;
                        _rdIncrVoltage = null;
                        _rdIncrWeldspeed = null;
                        _rdIncrWirefeed = null;
                        _rdIncrControl = null;
                        _rdIncrCurrent = null;
                        _rdBlockWelding = null;
                        _rdBlockWeaving = null;
                        _rdBlockTracking = null;
                        _rdBlockAll = null;
                        _rdActWeldSys = null;
                        _rdActiveWeldIRB = null;
                        _rdActWeldSystem = null;
                        _weldingRobots = null;
                        _htWeldingRobotNames = null;
                        _mArcHT = null;
                        _htUnits = null;
                        _weldingTasks = null;
                    }
                    // Set on both paths, so this instance never lowers the count twice.
                    _disposed = true;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from running Dispose(false) for an object that has already been
            // counted down.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Events
        internal delegate void BlockedEventHandler(
            object sender,
            BlockedEventArgs e);

        /// <summary>
        /// Backing delegate for BlockingChanged; only BlockingSignalsChanged invokes it.
        /// </summary>
        private static event BlockedEventHandler _blockingChanged;

        /// <summary>
        /// Occurs when robot become blocked or unblocked. Welding, Weaving or Tracking.
        /// </summary>
        internal static event BlockedEventHandler BlockingChanged
        {
            add
            {
                _blockingChanged += value;
            }
            remove
            {
                _blockingChanged -= value;
            }
        }

        /// <summary>
        /// Raised by OnActiveWeldIRBChanged when the RAPID ActiveWeldIRB value changes. It carries
        /// no data, so listeners read the new robot back themselves, for example through
        /// GetActiveWeldingRobot.
        /// </summary>
        public static event EventHandler WeldingRobotChanged;

        /// <summary>
        /// Raised by OnActiveWeldSystemChanged when nActWeldSystem changes; listeners read the new
        /// number through GetSelectedSystem.
        /// </summary>
        public static event EventHandler WeldingSystemChanged;

        /// <summary>
        /// Raised only by FireTuningWindowHiddenEvent; no controller value drives it.
        /// </summary>
        public static event EventHandler TuningWindowHidden;

        #endregion

        #region Properties
        /// <summary>
        /// Get the name of the ActiveWeldingRobot.
        /// </summary>
        public string ActiveWeldRobotName
        {
            // GetActiveWeldingRobot returns null when the active task has no welding unit, and
            // reading Name then throws NullReferenceException to the caller.
            get { return GetActiveWeldingRobot().Name; }
        }

        /// <summary>
        /// Gets a string with Name of the wirefeed forward digital output signal.
        /// </summary>
        public string SignalDOWirefeedForward
        {
            get
            {
                return WIREFEED_FWD;
            }
        }

        /// <summary>
        /// Gets a string with Name of the wirefeed backward digital output signal.
        /// </summary>
        public string SignalDOWirefeedBackward
        {
            get
            {
                return WIREFEED_REV;
            }
        }

        /// <summary>
        /// Gets a string with Name of the wirefeed stick out signal.
        /// </summary>
        public string SignalDOWirefeedStickOut
        {
            get
            {
                return WIREFEED_STICKOUT;
            }
        }

        /// <summary>
        /// Gets a string with Name of the gas digital output signal.
        /// </summary>
        public string SignalDOGas
        {
            get
            {
                return GAS;
            }
        }

        /// <summary>
        /// Gets a string with Name of the analog weld voltage signal.
        /// </summary>
        public string SignalAIWeldVolt
        {
            get
            {
                return ANALOG_INPUT_VOLTAGE;
            }
        }

        /// <summary>
        /// Gets a string with Name of the analog weld current signal.
        /// </summary>
        public string SignalAIWeldCurr
        {
            get
            {
                return ANALOG_INPUT_CURRENT;
            }
        }

        /// <summary>
        /// GetName of the analog Sensor on/off signal.
        /// </summary>
        public string SignalSensor
        {
            get
            {
                return SENSOR_ON_OFF;
            }
        }

        /// <summary>
        /// Gets a string with name of the analog Sensor signal.
        /// </summary>
        public string SignalSensorValues
        {
            get
            {
                return SENSOR_VALUES;
            }
        }

        /// <summary>
        /// Gets a boolean indicating if Autoblock is active for the active welding robot.
        /// </summary>
        public bool Autoinhib_on
        {
            get
            {
                bool aoe;

                try
                {
                    // Reads autoinhib_on from the active robot's aw_sys_func_int record for that
                    // robot's own selected system. A failed field lookup yields an empty string,
                    // which makes Convert.ToBoolean throw, so every failure ends in the catch and
                    // gives false.
                    string strAutoInhibOn = GetAwSysFuncField(GetActiveWeldingRobot(), "autoinhib_on");
                    aoe = Convert.ToBoolean(strAutoInhibOn.ToLower());
                }
                catch (Exception e) 
                {
                    ExceptionHelp.HandleException(this, "Autoinhib_on", e);
                    aoe = false;
                }
                return aoe;
            }
        }

        /// <summary>
        /// Gets the number of arc systems defined in RAPID for a robot.
        /// </summary>
        public int NrOfArcSystems
        {
            get
            {
                int nrOfArcSystems = 0;
                RapidData rdNrOfArcSystems = null;

                try
                {
                    // A fresh handle is fetched on every get and disposed in finally, so the value
                    // is always current but each read costs a controller round trip.
                    rdNrOfArcSystems = this._Rapid.GetRapidData("nArcSystems");
                    nrOfArcSystems = Convert.ToInt32(rdNrOfArcSystems.Value.ToString());
                }
                catch (GeneralException)
                {
                    // Both catch blocks treat a missing or unreadable nArcSystems as one system.
                    nrOfArcSystems = 1;
                }
                catch(Exception)
                {
                    nrOfArcSystems = 1;
                }
                finally 
                {
                    if (null != rdNrOfArcSystems)
                    {
                        rdNrOfArcSystems.Dispose();
                    }
                    rdNrOfArcSystems = null;
                }
                return nrOfArcSystems;
            }
        }
        #endregion

        #region BlockSysSignal
        private void GetBlockingSignals()
        {
            // Reads three 4 by 3 RAPID string arrays into the name tables. RAPID arrays are
            // 1-based, so element (i, j) lands at [i - 1][j - 1]; for example, (2, 3) goes to
            // [1][2].
            if (!_blockSysSignalsChecked)
            {
                RapidData rdSWeldInhibSig = null;
                IRapidData irdInhibSig;
                int[] index = new int[2];
                // Fetched before the try, so a failure here skips the finally and leaves
                // _blockSysSignalsChecked false, which lets the next constructor retry.
                rdSWeldInhibSig = this._Rapid.GetRapidData("sWeldInhibSig");

                try
                {
                    for (int i = 1; i <= 4; i++)
                    {
                        for (int j = 1; j <= 3; j++)
                        {
                            index[0] = i;
                            index[1] = j;
                            irdInhibSig = rdSWeldInhibSig.ReadItem(index);
                            // The quotes are stripped so the name can be passed to GetSignal and
                            // compared with Signal.Name in SubscribeToBlockingSignals.
                            _blockSysSignalWelding[i - 1][j - 1] = DataTextHelper.RemoveQuotationMarks(irdInhibSig.ToString());
                        }
                    }
                }
                finally
                {
                    if (null != rdSWeldInhibSig)
                    {
                        rdSWeldInhibSig.Dispose();
                    }
                }

                RapidData rdSWeaveInhibSig = this._Rapid.GetRapidData("sWeaveInhibSig");

                try
                {
                    for (int i = 1; i <= 4; i++)
                    {
                        for (int j = 1; j <= 3; j++)
                        {
                            index[0] = i;
                            index[1] = j;
                            irdInhibSig = rdSWeaveInhibSig.ReadItem(index);
                            _blockSysSignalWeaving[i - 1][j - 1] = DataTextHelper.RemoveQuotationMarks(irdInhibSig.ToString());
                        }
                    }
                }
                finally
                {
                    if (null != rdSWeaveInhibSig)
                    {
                        rdSWeaveInhibSig.Dispose();
                    }
                }

                RapidData rdSTrackInhibSig = this._Rapid.GetRapidData("sTrackInhibSig");

                try
                {
                    for (int i = 1; i <= 4; i++)
                    {
                        for (int j = 1; j <= 3; j++)
                        {
                            index[0] = i;
                            index[1] = j;
                            irdInhibSig = rdSTrackInhibSig.ReadItem(index);
                            _blockSysSignalTracking[i - 1][j - 1] = DataTextHelper.RemoveQuotationMarks(irdInhibSig.ToString());
                        }
                    }
                }
                finally
                {
                    if (null != rdSTrackInhibSig)
                    {
                        rdSTrackInhibSig.Dispose();
                    }
                }

                // Set only after all three tables have been read without error.
                _blockSysSignalsChecked = true;
            }
        }
        #endregion

        #region Event methods

        private void OnWeldingRobotChangedEvent(EventArgs e)
        {
            // Sent with this instance as sender and EventArgs.Empty; the two raisers below follow
            // the same pattern.
            if (ArcSystemData.WeldingRobotChanged != null)
	        {
                ArcSystemData.WeldingRobotChanged(this, e);
	        }
        }

        private void OnWeldingSystemChangedEvent(EventArgs e)
        {
            if (ArcSystemData.WeldingSystemChanged != null)
            {
                ArcSystemData.WeldingSystemChanged(this, e);
            }
        }

        private void OnTuningWindowHidden(EventArgs e)
        {
            if (ArcSystemData.TuningWindowHidden != null)
            {
                ArcSystemData.TuningWindowHidden(this, e);
            }
        }

        private void SubscribeToActiveWeldIRB()
        {
            try
            {
                // Attached to the shared handle once per first instance; Dispose detaches it when
                // the last instance goes.
                _rdActiveWeldIRB.ValueChanged += new DataValueChangedEventHandler(OnActiveWeldIRBChanged);
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "SubscibeToActiveWeldIRB", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "SubscibeToActiveWeldIRB", e);
            }
        }

        private void OnActiveWeldIRBChanged(object sender, DataValueChangedEventArgs e)
        {
            // Forwards the change without reading the new value.
            OnWeldingRobotChangedEvent(EventArgs.Empty);
        }

        private void SubscribeToActiveWeldSystem()
        {
            try
            {
                _rdActWeldSystem.ValueChanged += new DataValueChangedEventHandler(OnActiveWeldSystemChanged);
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "SubscibeToActiveWeldSystem", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "SubscibeToActiveWeldSystem", e);
            }
        }

        private void OnActiveWeldSystemChanged(object sender, DataValueChangedEventArgs e)
        {
            OnWeldingSystemChangedEvent(EventArgs.Empty);
        }

        private void SubscribeToBlockingSignals()
        {
            // Chooses the signal names for the active robot's nLoctaskID and the selected system.
            // For each of welding, weaving and tracking, it keeps the current subscription if the
            // name is unchanged and otherwise swaps the input. It is called from the first
            // constructor and after SetSelectedSystem or SetActiveWeldTask, since either can
            // change the pair.
            int weldRobotIndex = GetActiveWeldingRobotIndex();
            int system = GetSelectedSystem();
            // Both indexes are 1-based, so task index 2 with system 1 reads [1][0]. These lookups
            // sit outside any try, so an index outside 1 to 4 or 1 to 3 throws out of the method.
            string diWeldingName = _blockSysSignalWelding[weldRobotIndex - 1][system - 1];
            string diWeavingName = _blockSysSignalWeaving[weldRobotIndex - 1][system - 1];
            string diTrackingName = _blockSysSignalTracking[weldRobotIndex - 1][system - 1];

            // Unsubscribe, if needed to prevent overflow
            try
            {
                // Starts as changed, so the first call, a cleared field or an empty name all take
                // the swap path.
                bool bDiBlockWeldingChanged = true;

                // Counts as unchanged only when an input is held and the new name is non-empty and
                // equal to its name; the existing handler then stays and no duplicate is attached.
                if ((_diBlockWelding != null ) &&
                    (!String.IsNullOrEmpty(diWeldingName)) &&
                    (_diBlockWelding.Name == diWeldingName))
                {
                    bDiBlockWeldingChanged = false;
                }

                if (bDiBlockWeldingChanged)
                {
                    if (_diBlockWelding != null)
                    {
                        _diBlockWelding.Changed -= new SignalChangedEventHandler(this.BlockingSignalsChanged);
                        _diBlockWelding.Dispose();
                        _diBlockWelding = null;
                    }
                    // An empty name leaves welding unsubscribed, so BlockingChanged never fires
                    // for that domain.
                    if (!String.IsNullOrEmpty(diWeldingName))
                    {
                        // If GetSignal throws, the empty catch below swallows it and the field
                        // stays null; weaving and tracking are still tried.
                        _diBlockWelding = _controller.IOSystem.GetSignal(diWeldingName);
                        _diBlockWelding.Changed +=new DRAVEVIO.Robotics.Controllers.IOSystemDomain.SignalChangedEventHandler(BlockingSignalsChanged);
                    }
                }
            }
            // there is no input with that name
            catch (System.Exception)
            { 
            }

            try
            {
                // Same keep-or-swap sequence, applied to the weaving input.
                bool bDiBlockWeavingChanged = true;

                if ((_diBlockWeaving != null) &&
                    (!String.IsNullOrEmpty(diWeavingName)) &&
                    (_diBlockWeaving.Name == diWeavingName))
                {
                    bDiBlockWeavingChanged = false;
                }

                if (bDiBlockWeavingChanged)
                {
                    if (_diBlockWeaving != null)
                    {
                        _diBlockWeaving.Changed -= new SignalChangedEventHandler(this.BlockingSignalsChanged);
                        _diBlockWeaving.Dispose();
                        _diBlockWeaving = null;
                    }
                    if (!String.IsNullOrEmpty(diWeavingName))
                    {
                        _diBlockWeaving = _controller.IOSystem.GetSignal(diWeavingName);
                        _diBlockWeaving.Changed += new DRAVEVIO.Robotics.Controllers.IOSystemDomain.SignalChangedEventHandler(BlockingSignalsChanged);
                    }
                }
            }
            // there is no input with that name
            catch (System.Exception) 
            {
            }

            try
            {
                // Same keep-or-swap sequence, applied to the tracking input.
                bool bDiBlockTrackingChanged = true;

                if ((_diBlockTracking != null) &&
                    (!String.IsNullOrEmpty(diTrackingName)) &&
                    (_diBlockTracking.Name == diTrackingName))
                {
                    bDiBlockTrackingChanged = false;
                }

                if (bDiBlockTrackingChanged)
                {
                    if (_diBlockTracking != null)
                    {
                        _diBlockTracking.Changed -= new SignalChangedEventHandler(this.BlockingSignalsChanged);
                        _diBlockTracking.Dispose();
                        _diBlockTracking = null;
                    }
                    if (!String.IsNullOrEmpty(diTrackingName))
                    {
                        _diBlockTracking = _controller.IOSystem.GetSignal(diTrackingName);
                        _diBlockTracking.Changed += new DRAVEVIO.Robotics.Controllers.IOSystemDomain.SignalChangedEventHandler(BlockingSignalsChanged);
                    }
                }
            }
            // there is no input with that name
            catch (System.Exception) 
            {
            }
        }

        private void BlockingSignalsChanged(object sender, SignalChangedEventArgs e) 
		{
            // Locks this instance so that changes of the three inputs arriving on different
            // threads are tagged and raised one at a time.
            lock(this)
            {
                // The args wrap the signal change, and the domain is chosen by comparing the
                // sender with the three held inputs. A sender that matches none keeps whatever
                // domain BlockedEventArgs starts with.
                BlockedEventArgs bT = new BlockedEventArgs(e);

                if (sender == _diBlockWelding)
                {
                    bT.BlockedDomain = BlockedDomain.Welding;
                }
                if (sender == _diBlockWeaving)
                {
                    bT.BlockedDomain = BlockedDomain.Weaving;
                }
                if (sender == _diBlockTracking)
                {
                    bT.BlockedDomain = BlockedDomain.Tracking;
                }

                if (null != _blockingChanged) 
                {
                    // The input itself, not this object, is passed on as sender.
                    _blockingChanged(sender, bT);
                }
            }
		}

		#endregion

        #region Conversion and Pretty print handling

        /// <summary>
        /// Different conversion units.
        /// </summary>
        public enum ConversionUnit
        {
            /// <summary>
            /// Meter per second
            /// </summary>
            m_s = 0,
            /// <summary>
            /// Meter per minut
            /// </summary>
            m_min,
            /// <summary>
            /// Milimeter per minut
            /// </summary>
            mm_min,
            /// <summary>
            /// Millimeter per second
            /// </summary>
            mm_s,
            /// <summary>
            /// Inch per minut
            /// </summary>
            ipm,
            /// <summary>
            /// Meter
            /// </summary>
            m,
            /// <summary>
            /// Millimeter
            /// </summary>
            mm,
            /// <summary>
            /// Inch
            /// </summary>
            inch,
            /// <summary>
            /// Centimeter per minut
            /// </summary>
            cm_min,
            /// <summary>
            /// Unknown conversion unit
            /// </summary>
            unknown
        }

        public ConversionUnit GetConversionUnit(string unit2convert)
        {
            // Exact, case-sensitive match on the tokens stored by GetUnitsConfig; "M_S", null or
            // any other text gives unknown.
            if (unit2convert == "m_s")
            {
                return ConversionUnit.m_s;
            }
            if (unit2convert == "m_min")
            {
                return ConversionUnit.m_min;
            }
            if (unit2convert == "mm_min")
            {
                return ConversionUnit.mm_min;
            }
            if (unit2convert == "mm_s")
            {
                return ConversionUnit.mm_s;
            }
            if (unit2convert == "ipm")
            {
                return ConversionUnit.ipm;
            }
            if (unit2convert == "m")
            {
                return ConversionUnit.m;
            }
            if (unit2convert == "mm")
            {
                return ConversionUnit.mm;
            }
            if (unit2convert == "inch")
            {
                return ConversionUnit.inch;
            }
            if (unit2convert == "cm_min")
            {
                return ConversionUnit.cm_min;
            }

            return ConversionUnit.unknown;
        }

        public double ConvertFromSI(double SI_value, ConversionUnit newUnit)
        {
            // Turns a millimetre-based value into the given unit. Each factor is the reciprocal of
            // the matching ConvertToSI constant, so values round-trip up to rounding: 50 mm/s
            // becomes 50 × 0.06 = 3 m/min, or 50 × 2.3622... ≈ 118.1 ipm. Starting from the input
            // makes unknown a pass-through.
            double d = SI_value;
            switch (newUnit)
            {
                case ConversionUnit.m_s:
                    d = SI_value * 0.001;
                    break;
                case ConversionUnit.m_min:
                    d = SI_value * 0.06;
                    break;
                case ConversionUnit.mm_min:
                    d = SI_value * 60.0;
                    break;
                case ConversionUnit.mm_s:
                    d = SI_value * 1;
                    break;
                case ConversionUnit.ipm:
                    d = SI_value * 2.3622047244094486;
                    break;
                case ConversionUnit.m:
                    d = SI_value * 0.001;
                    break;
                case ConversionUnit.mm:
                    d = SI_value * 1;
                    break;
                case ConversionUnit.inch:
                    d = SI_value * 0.03937007874015748;
                    break;
                case ConversionUnit.cm_min:
                    d = SI_value * 6.0;
                    break;
            }
            return d;
        }

        public double ConvertToSI(double value, ConversionUnit fromUnit)
        {
            // Inverse of ConvertFromSI, using the class constants: 6 cm/min × 0.1666... = 1 mm/s,
            // and 2 inch × 25.4 = 50.8 mm. Starting from the input makes unknown a pass-through.
            double d = value;

            switch (fromUnit)
            {
                case ConversionUnit.m_s:
                    d = value * m_s;
                    break;
                case ConversionUnit.m_min:
                    d = value * m_min;
                    break;
                case ConversionUnit.mm_min:
                    d = value * mm_min;
                    break;
                case ConversionUnit.mm_s:
                    d = value * mm_s;
                    break;
                case ConversionUnit.ipm:
                    d = value * ipm;
                    break;
                case ConversionUnit.m:
                    d = value * m;
                    break;
                case ConversionUnit.mm:
                    d = value * mm;
                    break;
                case ConversionUnit.inch:
                    d = value * inch;
                    break;
                case ConversionUnit.cm_min:
                    d = value * cm_min;
                    break;
            }

            return d;
        }

        public string PrettyPrintUnit(string unit)
        {
            // Rewrites the five underscore rate tokens into slash form for display; "mm", "inch",
            // "ipm", "m" and any other text come back as given.
            string result = unit;

            switch (unit)
            {
                case "m_s":
                    result = "m/s";
                    break;

                case "m_min":
                    result = "m/min";
                    break;

                case "mm_min":
                    result = "mm/min";
                    break;

                case "mm_s":
                    result = "mm/s";
                    break;

                case "cm_min":
                    result = "cm/min";
                    break;
            }

            return result;
        }


        public string GetVelocityUnit(int system_no)
        {
            // All three unit getters read the Awsysunit of the active welding task for system_no,
            // so the answer follows whichever robot ActiveWeldIRB currently names.
            return GetAwSysUnit(system_no).velocity_unit;
        }


        public string GetLengthUnit(int system_no)
        {
            return GetAwSysUnit(system_no).length_unit;
        }


        public string GetFeedUnit(int system_no)
        {
            return GetAwSysUnit(system_no).feed_unit;
        }


        public Awsysunit GetAwSysUnit(int system_no)
        {
            // Resolves the task from ActiveWeldIRB on each call.
            return GetAwSysUnit(system_no, this.GetActiveWeldTask());
        }


        public Awsysunit GetAwSysUnit(int system_no, string task)
        {
            // Hashtable returns null for an unknown task, and indexing null then throws; nothing
            // here catches that. system_no is 1-based, so system 2 reads element 1, and any value
            // above 3 throws.
            Awsysunit[] awsysunitArr = (Awsysunit[])_htUnits[task];

            return awsysunitArr[system_no - 1];
        }
        #endregion

        # region RapidDataHandling

        /// <summary>
        /// Read rapid data aw_sys_func
        /// </summary>
        /// <param name="taskName">The name of the system task</param>
        /// <param name="system_no">Welding system number</param>
        /// <returns>A AwSysData struct with welding system argument data</returns>
        public AwSysData ReadAwSysFunc(string taskName, int system_no)
        {
            IRapidData irapidData;
            // Starts as a default AwSysData, which is what comes back if the read fails and the
            // handler returns.
            AwSysData aw_sys = new AwSysData();

            try
            {
                int[] index = new int[2] { 1, 1 };
                
                // The row is the task's nLoctaskID and the column is the welding system; both
                // count from 1.
                index[0] = this.GetWeldingRobotIndex(taskName);
                index[1] = system_no;

                irapidData = _rdAwFunc.ReadItem(index);
                // AwSysData parses the element's RAPID text into its own fields.
                aw_sys.FillFromString(irapidData.ToString());
            }
            catch(GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetAwSysFunctionsRapidDataDefinition", e);
            }
            catch(Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetAwSysFunctionsRapidDataDefinition", e);
            }
            return aw_sys;
        }


        /// <summary>
        /// Get a value with object reflection
        /// </summary>
        /// <param name="awSysData">A welding systems argument data</param>
        /// <param name="fieldName">The AwSysData member name</param>
        /// <returns>A member in awSysData</returns>
        public string GetAwSysFuncFieldValue(AwSysData awSysData, string fieldName)
        {
            string strRetVal = "";
            try
            {
                if (null == _awSysType)
                {
                    // Type.GetType with only a namespace-qualified name searches the calling
                    // assembly and the core library, so AwSysData has to be defined in this
                    // assembly.
                    _awSysType = Type.GetType("DRAVEVIO.Robotics.Processes.Arc.AwSysData");
                }
                // GetField matches a public field by exact, case-sensitive name. An unknown name
                // yields null, the next line then throws, and the catch returns an empty string.
                FieldInfo fieldInfo = _awSysType.GetField(fieldName);
                strRetVal = Convert.ToString(fieldInfo.GetValue(awSysData)); 
            }
            catch (Exception e)    
            {
                ExceptionHelp.HandleException(this, "GetAwSysFuncFieldValue", e);
                strRetVal = "";
            }
            return strRetVal;
        }


        /// <summary>
        /// Read selected member in rapid data aw_sys_func.
        /// </summary>
        /// <param name="weldingRobot">A welding robot</param>
        /// <param name="fieldName">The name of a member in aw_sys_func</param>
        /// <returns>Value in the selected field</returns>
        public string GetAwSysFuncField(MechanicalUnit weldingRobot, string fieldName)
        {
            string strRetVal = "";

            try
            {
                // Chains the task name, the robot's own selected system from nActWeldSys, its
                // aw_sys_func_int record and the reflection lookup; a robot whose task has
                // nLoctaskID 2 and system 3 reads element [2, 3].
                string taskName = this.GetTaskName(weldingRobot);
                int system_no = this.GetSelectedSystem(weldingRobot);
                AwSysData awSysData = this.ReadAwSysFunc(taskName, system_no);
                strRetVal = this.GetAwSysFuncFieldValue(awSysData, fieldName);
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetAwSysFuncField", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetAwSysFuncField", e);
            }

            return strRetVal;
        }


        /// <summary>
        /// Make an inquiry about the autoinhib_on as boolean
        /// </summary>
        /// <param name="weldingRobot">A welding robot</param>
        /// <returns>A boolean indicating if Autoblock is active for the welding robot</returns>
        public bool GetAutoinhib_on(MechanicalUnit weldingRobot)
        {
            bool aoe_retVal = false;

            try
            {
                // Unlike the Autoinhib_on property, this takes any robot and sends failures to the
                // exception handlers instead of returning false by itself; Convert.ToBoolean
                // accepts true or false in any letter case.
                string strAutoinhibOn = this.GetAwSysFuncField(weldingRobot, "autoinhib_on");
                aoe_retVal = Convert.ToBoolean(strAutoinhibOn);

                return aoe_retVal;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetAutoinhib_on", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetAutoinhib_on", e);
            }

            return aoe_retVal;
        }
        #endregion

        #region Command properties

        /// <summary>
        /// Check if welding, weaving and tracking blocking signal is installed
        /// </summary>
        /// <returns>A boolean indicating if the option is active</returns>
        public bool ArcSensorOptionInstalled()
        {
            if (!_arcSensorOptionChecked)
            {
                // Asks once, through a short-lived second controller connection. The static result
                // is never cleared, so it holds for the rest of the process.
                using (DRAVEVIO.Robotics.Controllers.Controller controller = new DRAVEVIO.Robotics.Controllers.Controller())
                {
                    _arcSensorOption = controller.IsOptionPresent("RWARSE");
                    _arcSensorOptionChecked = true;
                }
            }

            return _arcSensorOption;
        }

        private static bool _mrsArcOption = false;
        private static bool _mrsArcOptionChecked = false;
        /// <summary>
        /// Check if Multirobot arc option is installed
        /// </summary>
        public bool MrsArcOptionInstalled()
        {
            if (!_mrsArcOptionChecked) 
            {
                // Also asked once, through its own controller connection. The result is true only
                // when a multirobot option is present and more than one welding robot exists, so
                // one option with a single welding robot gives false. Calling this builds the
                // welding robot cache if it is still empty.
                using (DRAVEVIO.Robotics.Controllers.Controller controller = new DRAVEVIO.Robotics.Controllers.Controller())
                {
                    _mrsOption = controller.IsOptionPresent("MRSIND");
                    _mrsOption |= controller.IsOptionPresent("MRSSYN");
                    _mrsArcOption = _mrsOption && (1 < this.GetWeldingRobots().Length);
                    _mrsArcOptionChecked = true;
                }
            }

            return _mrsArcOption;
        }

        /// <summary>
        /// Get selected welding system number (ArcWeldPack).
        /// </summary>
        /// <returns>The ArcTool number</returns>
        public int GetSelectedSystem()
        {
            int system_no = 1;
            try
            {
                // Reads nActWeldSystem as text through the DCL wrapper, not the per-task
                // nActWeldSys array that the overload below reads; it falls back to 1 if parsing
                // fails and the handler returns.
                string value = _arcDclWrapper.ReadAwData("nActWeldSystem");
                system_no = Convert.ToInt32(value);

                return (system_no);
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetSelectedSystem", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetSelectedSystem", e);
            }
            return system_no;
        }


        /// <summary>
        /// Get selected welding system number (ArcWeldPack) for a specific robot.
        /// </summary>
        ///<param name="weldingRobot">The welding robot mechanical unit</param>
        /// <returns>The ArcTool number</returns>
        public int GetSelectedSystem(MechanicalUnit weldingRobot)
        {
            int system_no = 1;
            try
            {
                Num actWeldSys;
                int[] index = new int[1];
                // The index is the robot's nLoctaskID, so a robot at index 2 with 3 stored in
                // element 2 of nActWeldSys returns 3.
                index[0] = this.GetWeldingRobotIndex(this.GetTaskName(weldingRobot));
                // A non-num element makes the cast throw InvalidCastException, which goes to the
                // general handler.
                actWeldSys = (Num)_rdActWeldSys.ReadItem(index);
                system_no = Convert.ToInt32(actWeldSys.ToString());

                return (system_no);
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetSelectedSystem", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetSelectedSystem", e);
            }
            return system_no;
        }


        /// <summary>
        /// Set active welding system number (ArcWeldPack).
        /// </summary>
        public void SetSelectedSystem(int systemNo)
        {
            try
            {
                _arcDclWrapper.WriteAwData(systemNo.ToString(), "nActWeldSystem");
                // Resubscribes because blocking inputs are chosen per system; without this, the
                // previous system's inputs would keep driving BlockingChanged.
                this.SubscribeToBlockingSignals();
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "SetSelectedSystem", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "SetSelectedSystem", e);
            }
        }

        /// <summary>
        /// Gets a string name of the current active welding task
        /// </summary>
        /// <returns>The task name of the active weldingRobot</returns>
        public string GetActiveWeldTask()
        {
            string taskName = "";
            try
            {
                string strTaskName = _arcDclWrapper.ReadAwData("ActiveWeldIRB");
                // The raw value goes through RemoveQuotationMarks before it serves as a key into
                // _mArcHT and _htUnits, both keyed by plain task names.
                taskName = DataTextHelper.RemoveQuotationMarks(strTaskName);

                // An empty string is returned when the read fails and the handler returns, and
                // lookups by that name then find no robot.
                return taskName;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetActiveWeldTask", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetActiveWeldTask", e);
            }

            return taskName;
        }

        /// <summary>
        ///  Set the current active welding task
        /// </summary>
        /// <param name="taskName">The name of the controller task</param>
        public void SetActiveWeldTask(string taskName)
        {
            try
            {
                // RAPID string values need surrounding double quotes, which reverses the stripping
                // in GetActiveWeldTask. The resubscribe follows because the active robot picks the
                // row of the signal tables.
                _arcDclWrapper.WriteAwData("\"" + taskName + "\"", "ActiveWeldIRB");
                this.SubscribeToBlockingSignals();
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "SetActiveWeldTask", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "SetActiveWeldTask", e);
            }
        }

        /// <summary>
        /// Gets value from RAPID variable iWeldSpeed_incr for the active welding system
        /// </summary>
        /// <returns>The velocity increment</returns>
        public double GetIncrWeldSpeed()
        {
            double d = 0.0;
            try
            {
                // Uses the system from nActWeldSystem with the active robot's row, so both indexes
                // describe the active robot's current system.
                d = GetIncrWeldSpeed(GetSelectedSystem());
                return d;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetIncrWeldSpeed", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetIncrWeldSpeed", e);
            }

            return d;
        }

        /// <summary>
        /// Gets value from RAPID variable iWeldSpeed_incr for a specific welding system
        /// </summary>
        public double GetIncrWeldSpeed(int system)
        {
            double d = 0.0;
            try
            {
                Num weldSpeedIncr;
                int[] index = new int[2] { 1, 1 };
                // The row always comes from the active robot, even when the system number was
                // taken from another robot.
                index[0] = GetActiveWeldingRobotIndex();
                index[1] = system;
                weldSpeedIncr = (Num)_rdIncrWeldspeed.ReadItem(index);
                // Parsed with the invariant culture, so the text reads the same under any current
                // culture.
                d = Convert.ToDouble(weldSpeedIncr.ToString(), CultureInfo.InvariantCulture);

                return d;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetIncrWeldSpeed", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetIncrWeldSpeed", e);
            }

            return d;
        }

        /// <summary>
        /// Gets value from RAPID variable iWirefeed_incr for the active welding system
        /// </summary>
        /// <returns>The wire feed increment</returns>
        public double GetIncrWirefeed()
        {
            double d = 0.0;
            try
            {
                // Same pairing of selected system and active robot as GetIncrWeldSpeed.
                d = GetIncrWirefeed(GetSelectedSystem());

                return d;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetIncrWirefeed", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetIncrWirefeed", e);
            }

            return d;
        }

        /// <summary>
        /// Gets value from RAPID variable iWirefeed_incr for a specific welding system
        /// </summary>
        public double GetIncrWirefeed(int system)
        {
            double d = 0.0;
            try
            {
                Num wirefeedIncr;
                int[] index = new int[2] { 1, 1 };
                // Reads iwirefeed_incr at [active robot's nLoctaskID, system] and parses it with
                // the invariant culture.
                index[0] = GetActiveWeldingRobotIndex();
                index[1] = system;
                wirefeedIncr = (Num)_rdIncrWirefeed.ReadItem(index);
                d = Convert.ToDouble(wirefeedIncr.ToString(), CultureInfo.InvariantCulture);

                return d;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetIncrWirefeed", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetIncrWirefeed", e);
            }

            return d;
        }

        /// <summary>
        /// Gets value from RAPID variable iDistance_incr for the active welding system
        /// </summary>
        /// <returns>Distance increment</returns>
        public double GetIncrDistance()
        {
            double d = 0.0;
            try
            {
                // Same pairing of selected system and active robot as the other parameterless
                // increment getters.
                d = GetIncrDistance(GetSelectedSystem());

                return d;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetIncrDistance", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetIncrDistance", e);
            }

            return d;
        }

        /// <summary>
        /// Gets value from RAPID variable iDistance_incr for a specified welding system
        /// </summary>
        public double GetIncrDistance(int system)
        {
            double d = 0.0;
            try
            {
                Num distanceIncr;
                int[] index = new int[2] { 1, 1 };
                // Reads idistance_incr at the same [active robot, system] position as the other
                // increments.
                index[0] = GetActiveWeldingRobotIndex();
                index[1] = system;
                distanceIncr = (Num)_rdIncrDistance.ReadItem(index);
                d = Convert.ToDouble(distanceIncr.ToString(), CultureInfo.InvariantCulture);

                return d;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetIncrDistance", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetIncrDistance", e);
            }

            return d;
        }

        /// <summary>
        /// Gets value from RAPID variable iVoltage_incr for the active welding system
        /// </summary>
        public double GetIncrVoltage()
        {
            double d = 0.0;
            try
            {
                // Pairs the selected system with the active robot, as the other parameterless
                // getters do.
                d = GetIncrVoltage(GetSelectedSystem());

                return d;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetIncrVoltage", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetIncrVoltage", e);
            }

            return d;
        }

        /// <summary>
        /// Gets value from RAPID variable iVoltage_incr for a specified welding system
        /// </summary>
        public double GetIncrVoltage(int system)
        {
            double d = 0.0;
            try
            {
                Num voltageIncr;
                int[] index = new int[2] { 1, 1 };
                // Reads ivoltage_incr at [active robot's nLoctaskID, system], parsed with the
                // invariant culture.
                index[0] = GetActiveWeldingRobotIndex();
                index[1] = system;
                voltageIncr = (Num)_rdIncrVoltage.ReadItem(index);
                d = Convert.ToDouble(voltageIncr.ToString(), CultureInfo.InvariantCulture);

                return d;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetIncrVoltage", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetIncrVoltage", e);
            }

            return d;
        }

        /// <summary>
        /// Gets value from RAPID variable iControl_incr for the active welding system
        /// </summary>
        public double GetIncrControl()
        {
            double d = 0.0;
            try
            {
                // Same pairing of selected system and active robot.
                d = GetIncrControl(GetSelectedSystem());

                return d;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetIncrControl", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetIncrControl", e);
            }

            return d;
        }

        /// <summary>
        /// Gets value from RAPID variable iControl_incr for a specified welding system
        /// </summary>
        public double GetIncrControl(int system)
        {
            double d = 0.0;
            try
            {
                Num controlIncr;
                int[] index = new int[2] { 1, 1 };
                // Reads icontrol_incr at [active robot's nLoctaskID, system], parsed with the
                // invariant culture.
                index[0] = GetActiveWeldingRobotIndex();
                index[1] = system;
                controlIncr = (Num)_rdIncrControl.ReadItem(index);
                d = Convert.ToDouble(controlIncr.ToString(), CultureInfo.InvariantCulture);

                return d;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetIncrControl", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetIncrControl", e);
            }

            return d;
        }

        /// <summary>
        /// Gets value from RAPID variable iCurrent_incr for the active welding system
        /// </summary>
        public double GetIncrCurrent()
        {
            double d = 0.0;
            try
            {
                // Same pairing of selected system and active robot.
                d = GetIncrCurrent(GetSelectedSystem());

                return d;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetIncrCurrent", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetIncrCurrent", e);
            }

            return d;
        }

        /// <summary>
        /// Gets value from RAPID variable iCurrent_incr for a specified welding system
        /// </summary>
        public double GetIncrCurrent(int system)
        {
            double d = 0.0;
            try
            {
                Num currentIncr;
                int[] index = new int[2] { 1, 1 };
                // Reads icurrent_incr at [active robot's nLoctaskID, system], parsed with the
                // invariant culture.
                index[0] = GetActiveWeldingRobotIndex();
                index[1] = system;
                currentIncr = (Num)_rdIncrCurrent.ReadItem(index);
                d = Convert.ToDouble(currentIncr.ToString(), CultureInfo.InvariantCulture);

                return d;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetIncrCurrent", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetIncrCurrent", e);
            }

            return d;
        }

        /// <summary>
        /// Set value to RAPID variable iWeldSpeed_incr for a specified welding system
        /// </summary>
        public void SetIncrWeldSpeed(int system, double dValue)
        {
            Num num = new Num();

            try
            {
                int[] index = new int[2] { 1, 1 };
                // Writes dValue into iweldspeed_incr at [active robot's nLoctaskID, system]. The
                // caller picks the system, but the row is always the active robot's;
                // Num.FillFromNum wraps the double for WriteItem.
                index[0] = GetActiveWeldingRobotIndex();
                index[1] = system;

                num.FillFromNum(dValue);

                _rdIncrWeldspeed.WriteItem(num, index);
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "SetIncrWeldSpeed", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "SetIncrWeldSpeed", e);
            }

        }

        /// <summary>
        /// Set value to RAPID variable iWirefeed_incr for a specified welding system
        /// </summary>
        public void SetIncrWirefeed(int system, double dValue)
        {
            Num num = new Num();

            try
            {
                int[] index = new int[2] { 1, 1 };
                // Same write pattern for iwirefeed_incr, with the row taken from the active robot.
                index[0] = GetActiveWeldingRobotIndex();
                index[1] = system;

                num.FillFromNum(dValue);

                _rdIncrWirefeed.WriteItem(num, index);
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "SetIncrWirefeed", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "SetIncrWirefeed", e);
            }
        }

        /// <summary>
        /// Set value to RAPID variable iDistance_incr for a specified welding system
        /// </summary>
        public void SetIncrDistance(int system, double dValue)
        {
            Num num = new Num();

            try
            {
                int[] index = new int[2] { 1, 1 };
                // Same write pattern for idistance_incr, with the row taken from the active robot.
                index[0] = GetActiveWeldingRobotIndex();
                index[1] = system;

                num.FillFromNum(dValue);

                _rdIncrDistance.WriteItem(num, index);
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "SetIncrWirefeed", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "SetIncrWirefeed", e);
            }
        }

        /// <summary>
        /// Set value to RAPID variable iVoltage_incr for a specified welding system
        /// </summary>
        public void SetIncrVoltage(int system, double dValue)
        {
            Num num = new Num();

            try
            {
                int[] index = new int[2] { 1, 1 };
                // Same write pattern for ivoltage_incr, with the row taken from the active robot.
                index[0] = GetActiveWeldingRobotIndex();
                index[1] = system;

                num.FillFromNum(dValue);

                _rdIncrVoltage.WriteItem(num, index);
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "SetIncrWirefeed", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "SetIncrWirefeed", e);
            }
        }

        /// <summary>
        /// Set value to RAPID variable iControl_incr for a specified welding system
        /// </summary>
        public void SetIncrControl(int system, double dValue)
        {
            Num num = new Num();

            try
            {
                int[] index = new int[2] { 1, 1 };
                // Same write pattern for icontrol_incr, with the row taken from the active robot.
                index[0] = GetActiveWeldingRobotIndex();
                index[1] = system;

                num.FillFromNum(dValue);

                _rdIncrControl.WriteItem(num, index);
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "SetIncrControl", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "SetIncrControl", e);
            }

        }

        /// <summary>
        /// Set value to RAPID variable iCurrent_incr for a specified welding system
        /// </summary>
        public void SetIncrCurrent(int system, double dValue)
        {
            Num num = new Num();

            try
            {
                int[] index = new int[2] { 1, 1 };
                // Same write pattern for icurrent_incr, with the row taken from the active robot.
                index[0] = GetActiveWeldingRobotIndex();
                index[1] = system;

                num.FillFromNum(dValue);

                _rdIncrCurrent.WriteItem(num, index);
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "SetIncrCurrent", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "SetIncrCurrent", e);
            }

        }

        /// <summary>
        /// Gets status for BlockWelding(True=weldsetting from RAPID variable)
        /// </summary>
        public bool GetBlockWelding(MechanicalUnit weldingRobot)
        {
            bool bRetVal = false;
            Bool bT;
            try
            {
                int[] index = new int[1];
                // The robot is blocked if its BlockWeldingInt flag is TRUE or its welding blocking
                // input reads above zero. Because || short-circuits, the input is read only when
                // the RAPID flag is false.
                index[0] = this.GetWeldingRobotIndex(this.GetTaskName(weldingRobot));
                bT = (Bool)_rdBlockWelding.ReadItem(index);
                bRetVal = Convert.ToBoolean(bT.ToString());
                bRetVal = bRetVal || GetBlockWeldingSysSignal(weldingRobot);
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetBlockWelding", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetBlockWelding", e);
            }

            return bRetVal;
        }

        /// <summary>
        /// Gets status for Welding blocking signal
        /// </summary>
        /// <returns>A boolean indicating if the active Welding blocking signal is set</returns>
        public bool GetBlockWeldingSysSignal(MechanicalUnit weldingRobot)
        {
            double value = 0.0;
            // Reads the input on demand for this robot's row and its own selected system,
            // independent of the subscriptions, which follow only the active robot. There is no
            // exception handling here, so a row or system outside the 4 by 3 table throws to the
            // caller.
            int weldingRobotIndex = this.GetWeldingRobotIndex(this.GetTaskName(weldingRobot));
            int system_no = this.GetSelectedSystem(weldingRobot);
            string signalName = _blockSysSignalWelding[weldingRobotIndex - 1][system_no - 1];

            if (signalName != "")
            {
                // With no configured name, value stays 0.0 and the result is false; any reading
                // above zero, such as 1, counts as set.
                _arcDclWrapper.ReadSignal(signalName, out value);
            }

            return (value > 0.0);
        }

        /// <summary>
        /// Gets status for BlockWelding for the active welding robot
        /// </summary>
        /// <returns>A boolean indicating if the weldingRobot is blocked for weld 
        /// action commands.
        /// </returns>
        public bool GetBlockWelding()
        {
            bool bRetVal = false;

            try
            {
                // Resolves the robot from ActiveWeldIRB at call time.
                bRetVal = GetBlockWelding(GetActiveWeldingRobot());
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetBlockWelding", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetBlockWelding", e);
            }

            return bRetVal;
        }

        /// <summary>
        /// Gets status for BlockWeaving for the RAPID variable.
        /// </summary>
        /// <param name="weldingRobot">The robot to check for weaving blocking</param>
        /// <returns>A boolean indicating if the weldingRobot is blocked for Weave 
        /// action commands.
        /// </returns>
        public bool GetBlockWeaving(MechanicalUnit weldingRobot)
        {
            bool bRetVal = false;
            Bool bT;
            try
            {
                int[] index = new int[1];
                // Same flag-or-input rule as GetBlockWelding, using BlockWeavingInt and the
                // weaving input.
                index[0] = this.GetWeldingRobotIndex(this.GetTaskName(weldingRobot));
                bT = (Bool)_rdBlockWeaving.ReadItem(index);
                bRetVal = Convert.ToBoolean(bT.ToString());
                bRetVal = bRetVal || GetBlockWeavingSysSignal(weldingRobot);
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetBlockWeaving", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetBlockWeaving", e);
            }

            return bRetVal;
        }

        /// <summary>
        /// Gets status for Weaving blocking signal
        /// </summary>
        /// <returns>A boolean indicating if the active Weaving blocking signal is set</returns>
        public bool GetBlockWeavingSysSignal(MechanicalUnit weldingRobot)
        {
            double value = 0.0;
            // Same lookup as GetBlockWeldingSysSignal, against the weaving name table.
            int weldingRobotIndex = this.GetWeldingRobotIndex(this.GetTaskName(weldingRobot));
            int system_no = this.GetSelectedSystem(weldingRobot);
            string signalName = _blockSysSignalWeaving[weldingRobotIndex - 1][system_no - 1];

            if (signalName != "")
            {
                _arcDclWrapper.ReadSignal(signalName, out value);
            }

            return (value > 0.0);
        }


        /// <summary>
        /// Gets status for BlockWeaving for the active welding robot
        /// </summary>
        /// <returns>A boolean indicating if the weldingRobot is blocked for weld 
        /// action commands.
        /// </returns>
        public bool GetBlockWeaving()
        {
            bool bRetVal = false;

            try
            {
                bRetVal = GetBlockWeaving(GetActiveWeldingRobot());
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetBlockWeaving", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetBlockWeaving", e);
            }

            return bRetVal;
        }

        /// <summary>
        /// Gets status for BlockTracking for the RAPID variable.
        /// </summary>
        /// <returns>A boolean indicating if the weldingRobot is blocked for Weave 
        /// action commands.
        /// </returns>
        public bool GetBlockTracking(MechanicalUnit weldingRobot)
        {
            bool bRetVal = false;
            Bool bT;
            try
            {
                int[] index = new int[1];
                // Same flag-or-input rule, using BlockTrackingInt and the tracking input.
                index[0] = this.GetWeldingRobotIndex(this.GetTaskName(weldingRobot));
                bT  = (Bool)_rdBlockTracking.ReadItem(index);
                bRetVal = Convert.ToBoolean(bT.ToString());
                bRetVal = bRetVal || GetBlockTrackingSysSignal(weldingRobot);
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetBlockTracking", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetBlockTracking", e);
            }

            return bRetVal;
        }

        /// <summary>
        /// Gets status for Tracking blocking signal
        /// </summary>
        /// <returns>A boolean indicating if the active Tracking blocking signal is set</returns>
        public bool GetBlockTrackingSysSignal(MechanicalUnit weldingRobot)
        {
            double value = 0.0;
            // Same lookup, against the tracking name table.
            int weldingRobotIndex = this.GetWeldingRobotIndex(this.GetTaskName(weldingRobot));
            int system_no = this.GetSelectedSystem(weldingRobot);
            string signalName = _blockSysSignalTracking[weldingRobotIndex - 1][system_no - 1];

            if (signalName != "")
            {
                _arcDclWrapper.ReadSignal(signalName, out value);
            }

            return (value > 0.0);
        }


        /// <summary>
        /// Gets status for BlockTracking for the active welding robot
        /// </summary>
        /// <returns>A boolean indicating if the weldingRobot is blocked for weld action commands.
        /// </returns>
        public bool GetBlockTracking()
        {
            bool bRetVal = false;

            try
            {
                bRetVal = GetBlockTracking(GetActiveWeldingRobot());
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetBlockWeaving", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetBlockWeaving", e);
            }

            return bRetVal;
        }

        /// <summary>
        /// Gets status for BlockAll for the RAPID variable.
        /// </summary>
        /// <returns>A boolean indicating if the weldingRobot is blocked for weld 
        /// action commands.
        /// </returns>
        public bool GetBlockAll(MechanicalUnit weldingRobot)
        {
            bool bRetVal = false;
            Bool bT;
            try
            {
                int[] index = new int[1];
                // Only the RAPID BlockAllInt flag counts; there is no blocking input table for
                // this domain.
                index[0] = this.GetWeldingRobotIndex(this.GetTaskName(weldingRobot));
                bT  = (Bool)_rdBlockAll.ReadItem(index);
                bRetVal = Convert.ToBoolean(bT.ToString());
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetBlockAll", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetBlockAll", e);
            }

            return bRetVal;
        }


        /// <summary>
        /// Gets status for BlockAll for the active welding robot
        /// </summary>
        /// <returns>A boolean indicating if the robot is blocked for weld action commands for the 
        /// selected search result.
        /// </returns>
        public bool GetBlockAll()
        {
            bool bRetVal = false;

            try
            {
                bRetVal = GetBlockAll(GetActiveWeldingRobot());
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetBlockAll", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetBlockAll", e);
            }

            return bRetVal;
        }

      

        /// <summary>
        /// Set status for BlockWelding depending on bValue
        /// </summary>
        /// <param name="bValue">If true BlockWeld will be set true true.</param>
        public void SetBlockWelding(bool bValue)
        {
            try
            {
                // Applies to the robot that ActiveWeldIRB names at the time of the call.
                SetBlockWelding(GetActiveWeldingRobot(), bValue);
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "SetBlockWelding", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "SetBlockWelding", e);
            }
        }

        /// <summary>
        /// Set status for BlockWelding depending on bValue
        /// </summary>
        /// <param name="weldingRobot">The robot to set welding blocking</param>
        /// <param name="bValue">If true BlockWeld will be set true true.</param>
        public void SetBlockWelding(MechanicalUnit weldingRobot, bool bValue)
        {
            Bool bT = new Bool();
            try
            {
                int[] index = new int[1];
                // Writes only the RAPID flag for the robot's row. A blocking input stays in force,
                // so GetBlockWelding can still return true after false is written.
                index[0] = this.GetWeldingRobotIndex(this.GetTaskName(weldingRobot));
                bT.FillFromBool(bValue);
                _rdBlockWelding.WriteItem(bT, index);
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "SetBlockWelding", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "SetBlockWelding", e);
            }
        }

        /// <summary>
        /// Set status for BlockWeaving depending on bValue for the active welding robot
        /// </summary>
        /// <param name="bValue">If true BlockWeav will be set to true.</param>
        public void SetBlockWeaving(bool bValue)
        {
            try
            {
                SetBlockWeaving(GetActiveWeldingRobot(), bValue);
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "SetBlockWeaving", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "SetBlockWeaving", e);
            }
        }

        /// <summary>
        /// Set status for BlockWeaving depending on bValue
        /// </summary>
        /// <param name="weldingRobot">The robot to set weaving blocking</param>
        /// <param name="bValue">If true BlockWeav will be set to true.</param>
        public void SetBlockWeaving(MechanicalUnit weldingRobot, bool bValue)
        {
            Bool bT = new Bool();
            try
            {
                int[] index = new int[1];
                // Writes BlockWeavingInt for the robot's row; the weaving input is not touched.
                index[0] = this.GetWeldingRobotIndex(this.GetTaskName(weldingRobot));
                bT.FillFromBool(bValue);
                _rdBlockWeaving.WriteItem(bT, index);
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "SetBlockWeaving", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "SetBlockWeaving", e);
            }
        }

        /// <summary>
        /// Set status for Blocktracking depending on bValue for the active welding robot
        /// </summary>
        /// <param name="bValue">If true BlockTrack will be set to true.</param>
        public void SetBlockTracking(bool bValue)
        {
            try
            {
                SetBlockTracking(GetActiveWeldingRobot(), bValue);
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "SetBlockTracking", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "SetBlockTracking", e);
            }
        }

        /// <summary>
        /// Set status for Blocktracking depending on bValue
        /// </summary>
        /// <param name="weldingRobot">The robot to set tracking blocking</param>
        /// <param name="bValue">If true BlockTrack will be set to true.</param>
        public void SetBlockTracking(MechanicalUnit weldingRobot, bool bValue)
        {
            Bool bT = new Bool();
            try
            {
                int[] index = new int[1];
                // Writes BlockTrackingInt for the robot's row; the tracking input is not touched.
                index[0] = this.GetWeldingRobotIndex(this.GetTaskName(weldingRobot));
                bT.FillFromBool(bValue);
                _rdBlockTracking.WriteItem(bT, index);
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "SetBlockTracking", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "SetBlockTracking", e);
            }
        }

        /// <summary>
        /// Set status for BlockAll depending on bValue for the active welding robot
        /// </summary>
        /// <param name="bValue">If true BlockAll will be set to true.</param>
        public void SetBlockAll(bool bValue)
        {
            try
            {
                SetBlockAll(GetActiveWeldingRobot(), bValue);
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "SetBlockAll", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "SetBlockAll", e);
            }
        }

        /// <summary>
        /// Set status for BlockAll depending on bValue
        /// </summary>
        /// <param name="weldingRobot">The robot to set block all</param>
        /// <param name="bValue">If true BlockAll will be set to true.</param>
        public void SetBlockAll(MechanicalUnit weldingRobot, bool bValue)
        {
            Bool bT = new Bool();
            try
            {
                int[] index = new int[1];
                // Writes BlockAllInt for the robot's row; the three per-domain flags keep their
                // own values.
                index[0] = this.GetWeldingRobotIndex(this.GetTaskName(weldingRobot));
                bT.FillFromBool(bValue);
                _rdBlockAll.WriteItem(bT, index);
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "SetBlockAll", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "SetBlockAll", e);
            }
        }

        public double GetSensorValueY()
        {
            double d = 0.0;
            try
            {
                // Read as RAPID text through the DCL wrapper and converted with the invariant
                // culture. The result is 0 if the handler returns after a failure.
                string value = _arcDclWrapper.ReadAwData("SensValY");
                d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                return d;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetSensorValueY", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetSensorValueY", e);
            }
            return d;
        }

        public double GetSensorValueZ()
        {
            double d = 0.0;
            try
            {
                // Same read-and-parse path as GetSensorValueY, applied to SensValZ.
                string value = _arcDclWrapper.ReadAwData("SensValZ");
                d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                return d;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetSensorValueZ", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetSensorValueZ", e);
            }
            return d;
        }

        public double GetSensorValueGap()
        {
            double d = 0.0;
            try
            {
                // Same read-and-parse path, applied to SensValGap.
                string value = _arcDclWrapper.ReadAwData("SensValGap");
                d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                return d;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetSensorValueGap", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetSensorValueGap", e);
            }
            return d;
        }

        public int GetSensorJoint()
        {
            int i = 0;
            try
            {
                string value = _arcDclWrapper.ReadAwData("SensJoint");
                // Convert.ToInt32 on a string uses the current culture and needs an integer: text
                // such as 1.5 throws FormatException, and the result is 0 if the handler returns.
                i = Convert.ToInt32(value);
                return i;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetSensorJoint", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetSensorJoint", e);
            }
            return i;
        }

        public void SetSensorJoint(int joint)
        {
            try
            {
                // Written as plain integer text through the DCL wrapper, which matches how
                // GetSensorJoint reads it back.
                _arcDclWrapper.WriteAwData(joint.ToString(), "SensJoint");
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "SetSensorJoint", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "SetSensorJoint", e);
            }
        }
        #endregion

        /// <summary>
        /// Get the task name corresponding to the welding robot
        /// </summary>
        /// <param name="weldingRobot">MechanicalUnit that have an ArcWelding system</param>
        /// <returns>The name of the corresponding controller task with rapid module ARC</returns>
        public string GetTaskName(MechanicalUnit weldingRobot)
        {
            string strRetVal = "";

            try
            {
                // A null unit throws NullReferenceException here, which the general handler
                // receives; if the handler returns, the empty name comes back.
                strRetVal = weldingRobot.Task;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetTaskName", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetTaskName", e);
            }

            return strRetVal;
        }

        /// <summary>
        /// Gets the welding robot corresponding to a task name
        /// </summary>
        /// <param name="taskName">The name of a controller task</param>
        /// <returns>The first welding robot corresponding to a controller task</returns>
        public MechanicalUnit GetWeldingRobot(string taskName)
        {
            MechanicalUnit mechanicalUnit = null;

            try
            {
                // Exact match on the task name key, and a name that is not a welding task gives
                // null. _mArcHT is filled by GetWeldingRobots, which the constructor reaches
                // through GetUnitsConfig.
                if (_mArcHT.ContainsKey(taskName))
                {
                    mechanicalUnit = (MechanicalUnit)_mArcHT[taskName];
                }
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetWeldingRobot", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetWeldingRobot", e);
            }

            return mechanicalUnit;
        }

        /// <summary>
        /// Gets the current active welding robot
        /// </summary>
        /// <returns>The current active welding robot</returns>
        public MechanicalUnit GetActiveWeldingRobot()
        {
            MechanicalUnit mechanicalUnit = null;

            try
            {
                // Combines GetActiveWeldTask and GetWeldingRobot, so the result is null whenever
                // ActiveWeldIRB names a task without a welding unit.
                mechanicalUnit = GetWeldingRobot(this.GetActiveWeldTask());
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetActiveWeldingRobot", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetActiveWeldingRobot", e);
            }

            return mechanicalUnit;
        }


        /// <summary>
        /// Changes the ActiveWeldingRobot to the specified mechanical unit. 
        /// Changes RAPID ActiveWeldIRB to corresponding task name
        /// </summary>
        /// <param name="mechUnit">The new ActiveWeldingRobot</param>
        public void SetActiveWeldingRobot(MechanicalUnit mechUnit)
        {
            try
            {
                // Writes the unit's task name through SetActiveWeldTask, which also moves the
                // blocking subscriptions to the new robot.
                this.SetActiveWeldTask(this.GetTaskName(mechUnit));
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "SetActiveWeldingRobot", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "SetActiveWeldingRobot", e);
            }
        }


        /// <summary>
        /// Reads active Welding Robots RAPID Task index nLoctask from the RAPID program. 
        /// </summary>
        /// <returns>The value of nLoctask if OK, and 1 if not.</returns>
        public int GetActiveWeldingRobotIndex()
        {
            int retVal = 1;
            string strRobTaskName;
            RapidData rdTaskCurrentIndex = null;

            try
            {
                strRobTaskName = this.GetActiveWeldTask();
                // nLoctaskID is read from the active task's #SYS scope through a fresh handle, so
                // every call is a controller round trip. If ActiveWeldIRB names a task whose
                // nLoctaskID is 2, the increment and blocking arrays use row 2.
                rdTaskCurrentIndex = this._Rapid.GetRapidData(strRobTaskName + "/#SYS", "nLoctaskID");
                Num retValNum = (Num)rdTaskCurrentIndex.Value;
                retVal = Convert.ToInt32(retValNum.ToString());

                // Returning inside the try still runs the finally, so the handle is disposed on
                // success too.
                return retVal;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetActiveWeldingRobotIndex", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetActiveWeldingRobotIndex", e);
            }
            finally
            {
                if (null != rdTaskCurrentIndex)
                {
                    rdTaskCurrentIndex.Dispose();
                }
                rdTaskCurrentIndex = null;
            }

            return retVal;
        }

        /// <summary>
        /// Reads current Welding Robots RAPID Task index nLoctask from the RAPID program.
        /// </summary>
        /// <param name="taskName">A rapid task name in system welding </param>
        /// <returns>The value of nLoctask if OK, and 1 if not.</returns>
        public int GetWeldingRobotIndex(string taskName)
        {
            int retVal = 1;

            try
            {
                // Same lookup for any task name. The nested try disposes the handle even when the
                // cast or parse fails, before the outer catches see the exception, and the result
                // falls back to 1 if the handler returns.
                RapidData rdTaskCurrentIndex = this._Rapid.GetRapidData(
                    new string[]{taskName + "/#SYS", "nLoctaskID" });
                try
                {
                    Num retValNum = (Num)rdTaskCurrentIndex.Value;
                    retVal = Convert.ToInt32(retValNum.ToString());
                }
                finally
                {
                    if (null != rdTaskCurrentIndex)
                    {
                        rdTaskCurrentIndex.Dispose();
                        rdTaskCurrentIndex = null;
                    }
                }

                return retVal;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetWeldingRobotIndex", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetWeldingRobotIndex", e);
            }

            return retVal;
        }

        /// <summary>
        /// Returns the current active RAPID task.
        /// </summary>
        /// <returns>The Task of the current welding robot. May return null if the welding robot is not valid
        /// or it is not welding robot any task as ActiveWeldingRobot.</returns>
        public Task GetActiveTask()
        {
            Task task = null;

            try
            {
                // Null if the lookup fails and the handler returns.
                task = this._Rapid.GetTask(this.GetActiveWeldTask());
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetActiveTask", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetActiveTask", e);
            }
            return task;
        }


        /// <summary>
        /// Reads the system configuration to find out what observed welding system to use 
        /// </summary>
        private void GetUnitsConfig()
        {
            string strValue;

            if (null == _htUnits)
            {
                // Built once. For each welding robot's task it holds an array of 3 Awsysunit
                // entries whose first nArcSystems entries carry the configured units name, the
                // property instance it came from, a valid flag, and velocity, length and feed
                // tokens. Dispose clears the table, so a later first instance rebuilds it.
                _htUnits = new System.Collections.Hashtable();
                // One flag per system, with system n at [n - 1]; ind_rob_prop_on selects per-robot
                // properties for that system.
                bool[] bUseRobProp = new bool[3];

                // Get ind_rob _use arc_system    
                MechanicalUnit[] weldingRobots = this.GetWeldingRobots();

                int numberOfSystems = this.NrOfArcSystems;
                                
                for (int i = 0; i < numberOfSystems; i++)
                {
                    // Get value from CONFIG/PROC/ARC_SYSTEM
                    strValue = this._Configuration.Read(new string[] { "PROC", "ARC_SYSTEM", "ARC" + (i + 1), "ind_rob_prop_on" });

                    // A missing or empty value counts as false. bool.Parse accepts True or False
                    // in any letter case and throws on other text, which ends the constructor
                    // through its catch.
                    bUseRobProp[i] = string.IsNullOrEmpty(strValue) ? false : bool.Parse(strValue);
                }

                
                foreach (MechanicalUnit weldingRobot in weldingRobots)
                {
                    Awsysunit[] awsysunit = new Awsysunit[3];

                    for (int sysNo = 1; sysNo <= numberOfSystems; sysNo++)
                    {
                        string units = string.Empty;
                        string propName = string.Empty;

                        try
                        {
                            // Per-robot properties live in ARC_ROB_PROP under ARC<system>_<task>,
                            // so system 2 on task X reads instance ARC2_X; otherwise the
                            // ARC_SYSTEM entry names a shared ARC_SYSTEM_PROP instance.
                            if (bUseRobProp[sysNo - 1])
                            {
                                propName = "ARC" + sysNo + "_" + weldingRobot.Task;

                                units = this._Configuration.Read(new string[] { "PROC", "ARC_ROB_PROP", "ARC" + sysNo + "_" + weldingRobot.Task, "units" });
                            }
                            else
                            {
                                propName = this._Configuration.Read(new string[] { "PROC", "ARC_SYSTEM", "ARC" + sysNo, "use_arc_sys_prop" });
                                units = this._Configuration.Read(new string[] { "PROC", "ARC_SYSTEM_PROP", propName, "units" });
                            }
                            // valid is true only when both reads succeed. After a failure, units
                            // and propName keep whatever was read before it and are still stored
                            // below.
                            awsysunit[sysNo - 1].valid = true;
                        }
                        catch (Exception)
                        {
                            awsysunit[sysNo - 1].valid = false;
                        }

                        awsysunit[sysNo - 1].name = units;
                        awsysunit[sysNo - 1].system_name = propName;

                        if (awsysunit[sysNo - 1].valid)
                        {
                            // Three built-in unit sets map to fixed tokens. WELD_UNITS keeps mm/s
                            // speeds and mm lengths but gives wire feed in m/min, which
                            // ConvertToSI turns into mm/s: 3 m/min × 16.666... = 50 mm/s.
                            if (units == "SI_UNITS")
                            {
                                awsysunit[sysNo - 1].velocity_unit = "mm_s";
                                awsysunit[sysNo - 1].length_unit = "mm";
                                awsysunit[sysNo - 1].feed_unit = "mm_s";
                            }
                            else if (units == "WELD_UNITS")
                            {
                                awsysunit[sysNo - 1].velocity_unit = "mm_s";
                                awsysunit[sysNo - 1].length_unit = "mm";
                                awsysunit[sysNo - 1].feed_unit = "m_min";
                            }
                            else if (units == "US_UNITS")
                            {
                                awsysunit[sysNo - 1].velocity_unit = "ipm";
                                awsysunit[sysNo - 1].length_unit = "inch";
                                awsysunit[sysNo - 1].feed_unit = "ipm";
                            }
                            else
                            {
                                try
                                {
                                    // Any other name is taken as an ARC_UNITS instance whose three
                                    // attributes hold the tokens; a failed read marks the entry
                                    // invalid and keeps any tokens read before it.
                                    awsysunit[sysNo - 1].length_unit = this._Configuration.Read(new string[] {
                                        "PROC", "ARC_UNITS", units, "arc_length_units" });
                                    awsysunit[sysNo - 1].velocity_unit = this._Configuration.Read(new string[] {
                                        "PROC", "ARC_UNITS", units, "arc_velocity_units" });
                                    awsysunit[sysNo - 1].feed_unit = this._Configuration.Read(new string[] {
                                        "PROC", "ARC_UNITS", units, "arc_feed_units" });
                                }
                                catch (Exception)
                                {
                                    awsysunit[sysNo - 1].valid = false;
                                }
                            }
                        }
                    }

                    // Guarded so that only the first array for a task is kept.
                    if (!_htUnits.ContainsKey(weldingRobot.Task))
                    {
                        _htUnits.Add(weldingRobot.Task, awsysunit);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the mechanical units that have an arc welding system
        /// </summary>
        /// <returns>The welding robots, or an empty array on failure</returns>
        public MechanicalUnit[] GetWeldingRobots()
        {
            MechanicalUnit[] weldingRobots;

            try
            {
                // Built once: probes tAwSys_1 to tAwSys_4 for a true WelderIRB and maps each
                // welder task to a robot name from its mechanical unit group. It then keeps the
                // controller's units with those names and disposes the others.
                if (null == _weldingRobots)
                {
                    string mechUnitGroup = "";
                    string robotName = "";

                    if (null == _htWeldingRobotNames)
                    {
                        _htWeldingRobotNames = new Hashtable();
                    }
                    _weldingTasks = new List<string>();

                    MechanicalUnitCollection mechUnits = null;
                    // The MotionSystem is needed only to list the units, so the using block
                    // disposes it right after GetMechanicalUnits.
                    using (this._MotionSystem)
                    {
                        mechUnits = this._MotionSystem.GetMechanicalUnits();
                    }

                    for (int taskNo = 1; taskNo <= 4; taskNo++)
                    {
                        try
                        {
                            string awTaskName = "tAwSys_" + taskNo.ToString();
                            // If reading WelderIRB fails for a task, the empty outer catch skips
                            // that task number.
                            using (RapidData rdWelderIRB = this._Rapid.GetRapidData(new string[] { awTaskName, "awBaseSys", "WelderIRB" }))
                            {
                                if (null != rdWelderIRB)
                                {
                                    bool isWelder = Convert.ToBoolean(rdWelderIRB.Value.ToString());
                                    if (isWelder)
                                    {
                                        try
                                        {
                                            mechUnitGroup = this._Configuration.Read(new string[] { "SYS", "CAB_TASKS", awTaskName, "UseMechanicalUnitGroup" });
                                            // An empty group name falls back to ROB_1, and a
                                            // configuration read that throws GeneralException
                                            // falls back to ROB_ followed by the task number, so
                                            // tAwSys_3 maps to ROB_3.
                                            if (mechUnitGroup.Length > 0)
                                            {
                                                robotName = this._Configuration.Read(new string[] { "SYS", "MECHANICAL_UNIT_GROUP", mechUnitGroup, "Robot" });
                                            }
                                            else
                                            {
                                                robotName = "ROB_1";
                                            }
                                            // If two tasks resolve to the same robot name, Add
                                            // throws ArgumentException, which the inner catch does
                                            // not take; the outer catch then skips the later task
                                            // and the first mapping stays.
                                            _htWeldingRobotNames.Add(robotName, awTaskName);
                                        }
                                        catch (GeneralException)
                                        {
                                            _htWeldingRobotNames.Add("ROB_" + taskNo.ToString(), awTaskName);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    if (null == _mArcHT)
                    {
                        _mArcHT = new Hashtable();
                    }

                    foreach (MechanicalUnit mechUnit in mechUnits)
                    {
                        // Units are matched by unit name but stored under the unit's own task
                        // name, which is the key that GetWeldingRobot and _htUnits use.
                        if (_htWeldingRobotNames.ContainsKey(mechUnit.Name))
                        {
                            _weldingTasks.Add(mechUnit.Task);
                            _mArcHT.Add(mechUnit.Task, mechUnit);
                        }
                        else
                        {
                            mechUnit.Dispose();
                        }
                    }

                    // The order follows Hashtable enumeration, not task number, so no position in
                    // the array identifies a particular task.
                    _weldingRobots = new MechanicalUnit[_mArcHT.Count];
                    int robotNo = 0;
                    foreach (MechanicalUnit weldingRobot in _mArcHT.Values)
                    {
                        _weldingRobots[robotNo] = weldingRobot;
                        robotNo++;
                    }
                }
                weldingRobots = _weldingRobots;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetWeldingRobots", e);
                // Callers get an empty array rather than null when the handler returns. The cache
                // is assigned only at the end of the build, so a failure before then leaves it
                // null and the next call retries.
                return new MechanicalUnit[0];
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetWeldingRobots", e);
                return new MechanicalUnit[0];
            }

            return weldingRobots;
        }

        /// <summary>
        /// Stores a masking rule for a welding robot task and welding system
        /// </summary>
        public void AddMaskingRule(Hashtable hashTableMask, string taskName, int systemNr)
        {
            try
            {
                // Stores the table by reference at [nLoctaskID - 1][systemNr - 1], replacing any
                // earlier rule; index 1 with system 3 fills [0][2]. Out-of-range values throw
                // IndexOutOfRangeException into the general handler.
                int weldingRobotIndex = this.GetWeldingRobotIndex(taskName);
                _maskingRules[weldingRobotIndex - 1][systemNr - 1] = hashTableMask;
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "AddMaskingRule", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "AddMaskingRule", e);
            }
        }

        /// <summary>
        /// Gets the masking rule for a welding robot task and welding system
        /// </summary>
        public Hashtable GetMaskingRule(string taskName, int systemNr)
        {
            try
            {
                int weldingRobotIndex = this.GetWeldingRobotIndex(taskName);
                // Returns the stored table itself, or null when no rule was added for that pair; a
                // new empty table comes back only on the failure path.
                return _maskingRules[weldingRobotIndex - 1][systemNr - 1];
            }
            catch (GeneralException e)
            {
                ExceptionHandler.ReThrowException(this, "GetMaskingRule", e);
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "GetMaskingRule", e);
            }

            return new Hashtable();
        }

        public void FireTuningWindowHiddenEvent()
        {
            // Lets any caller raise TuningWindowHidden with this instance as sender.
            OnTuningWindowHidden(EventArgs.Empty);
        }

        /// <summary>
        /// Checks if wirefeed backward is enabled for the welding robot
        /// </summary>
        public bool WirefeedBwdEnabled(MechanicalUnit mechunit)
        {
            bool enabled = true;
            string awTaskName = "";

            try
            {
                if (null != _htWeldingRobotNames)
                {
                    // Maps the unit name to its tAwSys_N task, whose bFeedBwdEnabled the wrapper
                    // then reads. An unknown name gives a null task name from the Hashtable, and
                    // the table stays null until GetWeldingRobots has run.
                    awTaskName = (string)_htWeldingRobotNames[mechunit.Name];
                }
                enabled = Convert.ToBoolean(_arcDclWrapper.ReadAwData(awTaskName, "bFeedBwdEnabled"));
            }
            catch (Exception e)
            {
                ExceptionHelp.HandleException(this, "WirefeedBwdEnabled", e);
                // Any failure, including an unknown robot, leaves backward feed reported as
                // enabled.
                enabled = true;
            }

            return enabled;
        }
    }
}
