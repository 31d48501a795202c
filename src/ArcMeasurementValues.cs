/*
 * Shows a dialog with up to two analog meters, one for weld voltage and one for weld current, and
 * builds each meter only when the caller says that quantity is defined. The constructor loads
 * localized texts and the meter image, then lays out and adds the meters. After that it subscribes
 * to the controller's analog input signals, whose names come from the arc system data. Each signal
 * change is converted to a double and written to the matching meter. Dispose detaches and releases
 * the signals before it releases the arc system data and the meters. A small event argument type
 * that carries one boolean flag is also declared here.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;


using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.Controllers;

using DRAVEVIO.Robotics.Dcl;

using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

using DRAVEVIO.Robotics.Controllers.IOSystemDomain;

namespace DRAVEVIO.Robotics.Processes.Arc
{
    /// <summary>
    /// Creates a dialog box with two analog meter displays for welding voltage and current
    /// </summary>
    public partial class ArcMeasurementValues : GTPUMasterDialog
    {
        DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu _mainMenu;
        DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager _tpsRm;

        ArcSystemData _arcSystemData;
        Controller _controller;
        ArcCtrlAnalogMeter _voltMeter;
        ArcCtrlAnalogMeter _ampMeter;
        Signal _signalVolt;
        Signal _signalCurr;
        bool _voltDefined;
        bool _currDefined;
        Image _bmpAnalogMeter;

        /// <summary>
        /// Creates a new instance of class ArcMeasurementValues
        /// </summary>
        /// <param name="controller">Controller in use</param>
        /// <param name="voltDefined">Indicates if voltage has been defined</param>
        /// <param name="currDefined">Indicates if current has been defined</param>
        public ArcMeasurementValues(Controller controller, bool voltDefined, bool currDefined)
	    {
            this._controller = controller;
            this._voltDefined = voltDefined;
            this._currDefined = currDefined;

            // Init reads every caption and the meter image through this resource manager, so it
            // has to exist before Init runs.
            this._tpsRm = new TpsResourceManager("DRAVEVIO.Robotics.Processes.Arc.Resources.strings",
                TafAssembly.Load("FlexPendantArcTexts.dll"));
            
            // SetupAiSignalSubscriptions takes the voltage and current signal names from this
            // object, so it is created before the subscriptions are made.
            this._arcSystemData = new ArcSystemData();
            this.Init();
            // Subscriptions come after Init because the change handlers write to meters that Init
            // creates; a handler that fires with no meter present does nothing.
            this.SetupAiSignalSubscriptions();
        }

        /// <summary>
        /// Releases the resources used by the ArcMeasurementValues
        /// </summary>
        /// <param name="disposing">Set to true to release both managed resources 
        ///                         and unmanaged resources, false if only release 
        ///                         unmanaged resources</param>
        protected override void Dispose(bool disposing)
        {
            // Any exception raised while releasing resources is traced and swallowed rather than
            // passed back to the caller.
            try
            {
                if (!this.IsDisposed)
                {
                    if (disposing)
                    {
                        // The handler is removed before the signal is disposed so that no late
                        // change event tries to update a meter that is being torn down below.
                        if (_signalVolt != null)
                        {
                            _signalVolt.Changed -= new SignalChangedEventHandler(VoltageChanged);
                            _signalVolt.Dispose();
                            _signalVolt = null;
                        }
                        if (_signalCurr != null)
                        {
                            _signalCurr.Changed -= new SignalChangedEventHandler(CurrentChanged);
                            _signalCurr.Dispose();
                            _signalCurr = null;
                        }
                        if (this._arcSystemData != null)
                        {
                            this._arcSystemData.Dispose();
                            this._arcSystemData = null;
                        }
                        if (this._ampMeter != null)
                        {
                            this._ampMeter.Dispose();
                            this._ampMeter = null;
                        }
                        if (this._voltMeter != null)
                        {
                            this._voltMeter.Dispose();
                            this._voltMeter = null;
                        }
                    }
                }
                base.Dispose(disposing);
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.TraceHandledSystemExceptions(this,"Dispose",ex);
            }                                       
        }
        /// <summary>
        /// Initializes the ArcMeasurementValues dialog box and its controls
        /// </summary>
        private void Init()
        {
            this._mainMenu = new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();
            this.Menu = this._mainMenu;
            
            this.CancelItemEnabled = true;
            
            this.CancelItem.Text = this._tpsRm.GetString("OPT560_COMMON_TXT_CLOSE");
            this.Text = this._tpsRm.GetString("OPT560_AWEXE_TXT_MEASVALTITLE");

            // One image instance serves as the background of both meters.
            _bmpAnalogMeter = this._tpsRm.GetImage("AnalogMeter200.jpg");

            if (_voltDefined)
            {
                _voltMeter = new ArcCtrlAnalogMeter();
                _voltMeter.Title = this._tpsRm.GetString("OPT560_AWEXE_TXT_VOLT");
                // The voltmeter scale runs from 0 to 40, while the ampere meter below uses 100 to
                // 400.
                _voltMeter.MinLevel = 0.0;
                _voltMeter.MaxLevel = 40.0;
                _voltMeter.Image = _bmpAnalogMeter;
                _voltMeter.Size = new Size(200,200);
            }
            if (_currDefined)
            {
                _ampMeter = new ArcCtrlAnalogMeter();
                _ampMeter.Title = this._tpsRm.GetString("OPT560_AWEXE_TXT_AMP");
                _ampMeter.MinLevel = 100.0;
                _ampMeter.MaxLevel = 400.0;
                _ampMeter.Image = _bmpAnalogMeter;
                _ampMeter.Size = new Size(200,200);
            }
            //Positions depending on if voltage and current are defined
            if (_voltDefined && _currDefined)
            {
                int gap, allVerticalGaps;
                // Splits the width left over after two meters into three equal margins, with
                // integer division sending any remainder to the right edge. For example, a
                // 640-wide dialog with 200-wide meters leaves 240, so gap is 80. The voltmeter
                // then sits at x=80 and the ampere meter at 80*2+200=360.
                allVerticalGaps = base.Size.Width - (_voltMeter.Size.Width * 2);
                gap = allVerticalGaps / 3;
                _voltMeter.Location = new Point(gap, 20);
                _ampMeter.Location = new Point((gap * 2) + _voltMeter.Width, 20);
            }
            else if (_voltDefined && (_currDefined == false))
            {
                // Centers the single meter horizontally. For example, a width of 640 gives
                // 320-100=220.
                _voltMeter.Location = new Point((base.Width / 2) - (_voltMeter.Width / 2), 20);
            }
            else if ((_voltDefined == false) && _currDefined)
            {
                _ampMeter.Location = new Point((base.Width / 2) - (_ampMeter.Width / 2), 20);
            }
            // When neither quantity is defined, no meter is created and the panel stays empty
            // apart from the menu.
            if (_voltMeter != null)
                this.MainPanel.Controls.Add(this._voltMeter);
            if (_ampMeter != null)
                this.MainPanel.Controls.Add(this._ampMeter);        
        }
        /// <summary>
        /// Subscribes the meters to the analog weld voltage and current inputs that are defined
        /// </summary>
        private void SetupAiSignalSubscriptions()
        {
            if (_voltDefined)
            {
                // The returned signal is kept in a field so that Dispose can later unsubscribe
                // from it and release it.
                _signalVolt = _controller.IOSystem.GetSignal(_arcSystemData.SignalAIWeldVolt);
                _signalVolt.Changed += new SignalChangedEventHandler(VoltageChanged);
            }
            if (_currDefined)
            {
                _signalCurr = _controller.IOSystem.GetSignal(_arcSystemData.SignalAIWeldCurr);
                _signalCurr.Changed += new SignalChangedEventHandler(CurrentChanged);
            }
        }
        /// <summary>
        /// Method that updates the voltmeter with the voltage value
        /// </summary>
        private void VoltageChanged(object sender, 
                                    SignalChangedEventArgs e)
        {
            // If the new value cannot be converted to a double, the exception is discarded and the
            // meter keeps showing its previous reading.
            try
            {
                if (_voltMeter != null)
                {
                    _voltMeter.Value = Convert.ToDouble(e.NewSignalState.Value);
                }                
            }
            catch (System.Exception)
            {
                //do nothing...
            }
        }    
        /// <summary>
        /// Method that updates the ampere-meter with current value
        /// </summary>
        private void CurrentChanged(object sender, 
                                     SignalChangedEventArgs e)
        {
            // Works the same way as VoltageChanged but drives the ampere meter. A failed
            // conversion leaves the current reading unchanged.
            try
            {
                if (_ampMeter != null)
                {
                    _ampMeter.Value = Convert.ToDouble(e.NewSignalState.Value);
                }
            }
            catch (Exception)
            {
                //do nothing...
            }
        }
        /// <summary>
        /// Method that is called when Cancel is pressed
        /// </summary>
        protected override void CancelItem_Click(object sender, System.EventArgs e)
        {
            // The Close menu item, whose caption Init sets, leads here and closes the dialog.
            this.CloseMe();                      
        }
    }

    /// <summary>
    /// An event argument that carries a single boolean, which is set through the constructor and
    /// can be read or changed through Value.
    /// </summary>
    internal class FlagEventArgs : EventArgs
    {
        bool flagvalue;

        public bool Value
        {
            get{return this.flagvalue;}
            set{this.flagvalue = value;}
        }

        public FlagEventArgs(bool value)
        {
            this.Value = value;
        }
    }
}
