/*
 * Shows the active welding robot's name beside block indicators in a header. When
 * _arcSystemData.MrsArcOptionInstalled() is true, clicking the header toggles a drop-down that
 * lists the other welding robots, each with its own blocking state. Choosing one calls
 * SetActiveWeldingRobot, refreshes the header and raises WeldingRobotChanged. Blocking changes
 * arrive through the static ArcSystemData.BlockingChanged event, which InitializeComponent
 * subscribes and Dispose removes. The constructor must load resources, the controller and the
 * robot list before InitializeComponent, because the layout uses all three.
 */
namespace DRAVEVIO.Robotics.Processes.Arc
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using DRAVEVIO.Robotics.Controllers.MotionDomain;
	using DRAVEVIO.Robotics.Tps.Resources;
	using DRAVEVIO.Robotics.Tps.Windows.Forms;
	using DRAVEVIO.Robotics.Dcl;
	using DRAVEVIO.Robotics.Controllers;   

	/// <summary>
	/// The header is 220×24 when collapsed; when expanded, the height is 40 per row plus 1.
	/// </summary>
	public class MasterDlgDropDownControl : TpsControl
	{

		#region Events

		/// <summary>
		/// For notification when robot is changed
		/// </summary>
		public event System.EventHandler WeldingRobotChanged;

		#endregion //Events

		#region Data

		#region Private Data

		//
		// Welding Rbot name
		//
		private string _strWeldingRobot = string.Empty;

		//
		// Some overall values
		// 
		private const int LabelLength = 4 + 70 + 4;
		/// <summary>
		/// Vertical offset of the robot label, applied only when the option is installed.
		/// </summary>
		private int _yPadding = 4; // for nicer text

		//
		// Controls
		//
		private TpsLabel _lblRobot;
		/// <summary>
		/// The arrow button; its Toggled state follows the expanded state.
		/// </summary>
		private ArcToggleButton _dropDownPictureBox;
		private ArcCtrlBlockingIndicator _blockingIndicator;

		//
		// Controller
		//
		private Controller _controller;

		//
		// Helper for stuff we need to know about the system
		//
		private ArcSystemData _arcSystemData;

		//
		// Welding robot stuff
		//
		private MechanicalUnit[] _weldingRobots;
		/// <summary>
		/// One item per welding robot, in the same order as _weldingRobots; it stays null without
		/// the option, and the Expanded setter returns before using it in that case.
		/// </summary>
		private MasterDlgDropDownItemControl[] _dropDownItems;
		/// <summary>
		/// Changed only by the Expanded setter, and only after the new layout has been applied.
		/// </summary>
		private bool _expanded;

		//
		// Additional resources
		//
		private TpsResourceManager _tpsRm;

		//
		// brush object used in OnPaint event handler
		//
		private SolidBrush _brush;
		private Pen _pen;

		#endregion //Private Data

		#endregion //Data

		#region Construction

		public MasterDlgDropDownControl()
		{
			try
			{
				// If any step throws, the rest are skipped, including InitializeComponent, so the
				// child controls stay null.
				_tpsRm = new TpsResourceManager(
					"DRAVEVIO.Robotics.Processes.Arc.Resources.strings",
					Taf.Base.TafAssembly.Load("FlexPendantArcTexts.dll"));

				_controller = new Controller();

				// Get all needed information from the arc system
				_arcSystemData = new ArcSystemData();
				// The robot list is fixed at construction, and the drop-down items are built from
				// it.
				_weldingRobots = _arcSystemData.GetWeldingRobots();

				InitializeComponent();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(
					this, "DropdownContainerControl()", ex);
			}
		}

		~MasterDlgDropDownControl()
		{
			Dispose(false);
		}

		#endregion //Construction

		#region Public member functions

		//--------------------------------------------------------------------

		public bool BlockWelding
		{
			get
			{
				return _blockingIndicator.BlockWelding;
			}

			set
			{
				_blockingIndicator.BlockWelding = value;
			}

		}

		public bool BlockWeaving
		{
			get
			{
				return _blockingIndicator.BlockWeaving;
			}

			set
			{
				_blockingIndicator.BlockWeaving = value;
			}

		}

		public bool BlockTracking
		{
			get
			{
				return _blockingIndicator.BlockTracking;
			}

			set
			{
				_blockingIndicator.BlockTracking = value;
			}
		}

		public bool BlockAll
		{
			get
			{
				return _blockingIndicator.BlockAll;
			}
			set
			{
				_blockingIndicator.BlockAll = value;
			}

		}

		public string WeldingRobot
		{
			get
			{
				return _strWeldingRobot;
			}
			set
			{
				_strWeldingRobot = value;
				// Updates only the label text; it does not change the active robot in the system.
				_lblRobot.Text = value;
			}
		}

		public bool Expanded
		{
			get
			{
				return _expanded;
			}

			set
			{
				try
				{
					// Without the option the control never expands.
					if (!_arcSystemData.MrsArcOptionInstalled())
						return;

					if (value == _expanded)
						return;

					if( _expanded )
					{
						Size = new Size( 220, 24 );
						_dropDownPictureBox.Toggled = false;
						Invalidate();
					}
					else
					{
						// Row 0 is the header, so items start at y=40. Example: with 3 robots, one
						// of them active, two items sit at 40 and 80, y ends at 3, and the height
						// becomes 121.
						int y = 1;
						int i = 0;
						foreach (MechanicalUnit robot in _weldingRobots)
						{
							if( robot.Name != _arcSystemData.ActiveWeldRobotName )
							{
								_dropDownItems[i].Location = new Point( 1, y * 40 );
								_dropDownItems[i].Visible = true;

								// Each robot's blocking state is re-read every time the list
								// opens.
								UpdateBlocking( robot, _dropDownItems[i] );
 								y++;
							}
							else
							{
								_dropDownItems[i].Visible = false;
							}

							i++;
						}

						Size = new Size( 220, (40 * y) + 1 );
						_dropDownPictureBox.Toggled = true;
						Invalidate();
						BringToFront();
					}
					// If an exception occurs first, it is traced and _expanded keeps its old
					// value.
					_expanded = value;
				}
				catch (Exception ex)
				{
					ExceptionHelp.TraceHandledSystemExceptions(this, "Expanded", ex, " value=" + value);
				}
			}
		}

		#endregion //Public member functions

		#region Private member functions
		/// <summary>
		/// With the option installed, the header moves to x=370, and clicks on the header, label,
		/// indicator and arrow all toggle the list. One hidden item per robot is created, tagged
		/// with the robot name. The static event is subscribed in either case.
		/// </summary>
		private void InitializeComponent()
		{
			_dropDownPictureBox = new ArcToggleButton();

			_pen = new Pen(Color.Black);
			_brush = new SolidBrush(Color.Black);

			_dropDownPictureBox.UpImage = _tpsRm.GetImage("ArrowDown.bmp");
			_dropDownPictureBox.DownImage = _tpsRm.GetImage("ArrowDown.bmp");
			_dropDownPictureBox.ToggledUpImage = _tpsRm.GetImage("ArrowUp.bmp");
			_dropDownPictureBox.ToggledDownImage = _tpsRm.GetImage("ArrowUp.bmp");

			_dropDownPictureBox.Location	= new System.Drawing.Point( 190, 1 );


			_blockingIndicator = new ArcCtrlBlockingIndicator();
			_blockingIndicator.Location		= new System.Drawing.Point( (4 + 74 + 2), 1 );

			//
			// The Welding Robot label
			//
			_lblRobot = new TpsLabel();
			_lblRobot.Font		= TpsFont.CaptionFont; 
			_lblRobot.ForeColor = System.Drawing.Color.Blue;

			_lblRobot.Visible	= true;
			_lblRobot.Size		= new System.Drawing.Size( LabelLength, 20 );

			Controls.Add( _lblRobot );
			Controls.Add(_blockingIndicator);

			Size	= new System.Drawing.Size( 220, 24 );
			Location = new System.Drawing.Point( 420, 0);

			if( _arcSystemData.MrsArcOptionInstalled() )
			{
				Click += new System.EventHandler(this._menuContainer_Click);
				Paint += new PaintEventHandler(this._menuContainer_Paint);

				Controls.Add( _dropDownPictureBox);
				Location	= new System.Drawing.Point( 370, 0);

				_blockingIndicator.Click +=new System.EventHandler(this._menuContainer_Click);
				_lblRobot.Click += new System.EventHandler(this._menuContainer_Click);

				_lblRobot.Location	= new System.Drawing.Point( 2, _yPadding );
				_dropDownPictureBox.Click +=new System.EventHandler(this._menuContainer_Click);
			
				_dropDownItems = new MasterDlgDropDownItemControl[_weldingRobots.Length];

				int i = 0;
				MasterDlgDropDownItemControl dropDownItemControl;
				foreach ( MechanicalUnit robot in _weldingRobots )
				{
					dropDownItemControl = new MasterDlgDropDownItemControl();
					dropDownItemControl.Robot	= robot.Name;
					dropDownItemControl.Click	+= new EventHandler( _dropDownItem_Click );
					dropDownItemControl.Visible = false;
					dropDownItemControl.Tag		= robot.Name;
					_dropDownItems[i++] = dropDownItemControl;

					Controls.Add( dropDownItemControl );
				}
			}

			ArcSystemData.BlockingChanged += new ArcSystemData.BlockedEventHandler( _arcSystemData_BlockingChanged );
		}

		/// <summary>
		/// Changes the active Arc Welding robot
		/// </summary>
		private void _dropDownItem_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Guards against clicks on items of a list that is already closed.
				if( ! Expanded )
					return; // The drop down isn't even visible
				
				// The list is collapsed first, so it closes even if the name matches no robot.
				Expanded = false;

				// The sender is an item control whose Tag was set to the robot name in
				// InitializeComponent.
				string robotName = ( sender as TpsControl ).Tag as string;

				MechanicalUnit mu = null;
				if (_weldingRobots != null)
				{
					foreach (MechanicalUnit robot in _weldingRobots)
					{
						if( robot.Name == robotName )
						{
							mu = robot;
							break;
						}
					}
				}

				// An unmatched name leaves the active robot unchanged and raises no event.
				if( mu != null )
				{
					_arcSystemData.SetActiveWeldingRobot( mu );
					UpdateNameAndBlocking( );

					// Notify all listeners that the robot has changed
					OnWeldingRobotChanged(this, new EventArgs());
				}
			}
			catch ( Exception ex )
			{
				ExceptionHelp.TraceHandledSystemExceptions( this, "dropDownAnotherRobot_Click", ex );
			}
		}

		/// <summary>
		/// Block signals are changed
		/// </summary>
		private void _arcSystemData_BlockingChanged( object sender, BlockedEventArgs e )
		{
			// Only the welding, weaving and tracking domains are mapped; BlockAll is not refreshed
			// here, and any other domain is ignored.
			switch (e.BlockedDomain)
			{
				case (BlockedDomain.Welding):
				{
					BlockWelding = _arcSystemData.GetBlockWelding( );
					return;
				}
				case (BlockedDomain.Weaving):
				{
					BlockWeaving = _arcSystemData.GetBlockWeaving( );
					break;
				}
				case (BlockedDomain.Tracking):
				{
					BlockTracking = _arcSystemData.GetBlockTracking( );
					break;
				}
				default:
					return;
			}
		}
		
		/// <summary>
		/// Called when the arrow or the name label is clicked
		/// </summary>
		private void _menuContainer_Click(object sender, System.EventArgs e)
		{
			Expanded = ! Expanded;
		}

		/// <summary>
		/// Draws the borders fixing the 
		/// "missing border at bottom" problem
		/// </summary>
		private void _menuContainer_Paint(object sender, PaintEventArgs e)
		{
			// When expanded, the bottom edge is drawn as well; when collapsed, it is omitted.
			Graphics gr = e.Graphics;
			
			if( _expanded )
			{
				gr.DrawLine(_pen, 0, 0, 0, this.Height);			// Left border
				gr.DrawLine(_pen, 0, this.Height - 1, this.Width-1, this.Height - 1);	// Bottom border
				gr.DrawLine(_pen, this.Width - 1, this.Height-1, this.Width-1, 0);	// Right border
				gr.DrawLine(_pen, 0, 0, this.Width-1, 0);	// Top border
			}
			else
			{
				gr.DrawLine( _pen, 0, 0, 0, this.Height-1 );			// Left border
				gr.DrawLine( _pen, this.Width-1, this.Height-1, this.Width-1, 0);	// Right border
				gr.DrawLine( _pen, 0, 0, this.Width-1, 0);	// Top border
			}
		}

		#endregion //Private member functions

		#region Dispose functions
	
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			try
			{
				// base.Dispose runs inside this check, so a second call does nothing.
				if ( !IsDisposed )
				{
						if ( _controller != null )
						{
							_controller.Dispose();
							_controller = null;
						}
	
						if( _arcSystemData != null )
						{
							// Removing the handler from the static event stops it from keeping
							// this control reachable and from running after the fields below are
							// nulled.
							ArcSystemData.BlockingChanged -= new ArcSystemData.BlockedEventHandler( _arcSystemData_BlockingChanged );
							_arcSystemData.Dispose();
							_arcSystemData = null;
						}
						if (_weldingRobots != null)
						{
							_weldingRobots = null;
						}

						if( _blockingIndicator != null)
						{
							_blockingIndicator.Dispose();
							_blockingIndicator = null;
						}
						if( _lblRobot != null )
						{
							_lblRobot.Dispose();
							_lblRobot = null;
						}
						if( _brush != null )
						{
							_brush.Dispose();
							_brush = null;
						}
						if( _pen != null )
						{
							_pen.Dispose();
							_pen = null;
						}
						if( _dropDownPictureBox != null )
						{
							_dropDownPictureBox.Dispose();
							_dropDownPictureBox = null;
						}
						if( _dropDownItems != null )
						{
							foreach( MasterDlgDropDownItemControl ddi in _dropDownItems )
							{
								ddi.Dispose();
							}
							_dropDownItems = null;
						}
						
						base.Dispose( disposing );
				}
			}
			catch ( Exception ex )
			{
				ExceptionHelp.TraceHandledSystemExceptions( this, "Dispose", ex );
			}
		}

		#endregion //Dispose functions

		#region Private functions

		/// <summary>
		/// Example: in Auto mode with GetAutoinhib_on false for this robot, all four flags are
		/// cleared whatever the stored blocks are.
		/// </summary>
		private void UpdateBlocking( MechanicalUnit mechUnit, MasterDlgDropDownItemControl item )
		{
			//
			// In auto mode without auto inhibit blocks are false
			// 
			if (_controller.OperatingMode == ControllerOperatingMode.Auto && !_arcSystemData.GetAutoinhib_on(mechUnit) )
			{
				item.BlockWelding = false;
				item.BlockWeaving = false;
				item.BlockTracking = false;
				item.BlockAll = false;
			}
			else
			{
				item.BlockWelding = _arcSystemData.GetBlockWelding( mechUnit );
				item.BlockWeaving = _arcSystemData.GetBlockWeaving( mechUnit );
				item.BlockTracking = _arcSystemData.GetBlockTracking( mechUnit );
				item.BlockAll = _arcSystemData.GetBlockAll( mechUnit );
			}
		}

		/// <summary>
		/// Applies the same rule as UpdateBlocking, but to the header and the active robot.
		/// </summary>
		private void UpdateNameAndBlocking()
		{
			// Any exception is traced, and the label and indicators keep their previous values.
			try
			{
				WeldingRobot = _arcSystemData.ActiveWeldRobotName;
				//
				// In auto mode without auto inhibit blocks are false
				//
				if (_controller.OperatingMode == ControllerOperatingMode.Auto && !_arcSystemData.Autoinhib_on)
				{
					BlockWelding = false;
					BlockWeaving = false;
					BlockTracking = false;
					BlockAll = false;
				}
				else
				{
					BlockWelding = _arcSystemData.GetBlockWelding();
					BlockWeaving = _arcSystemData.GetBlockWeaving();
					BlockTracking = _arcSystemData.GetBlockTracking();
					BlockAll = _arcSystemData.GetBlockAll();
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.TraceHandledSystemExceptions( this, "UpdateNameAndBlocking", ex );
			}
		}

		/// <summary>
		/// Fires event to all listeners if the worldingrobot is changed
		/// </summary>
		protected virtual void OnWeldingRobotChanged(object sender, EventArgs e)
		{
			// Copying the delegate to a local first avoids invoking null if the last handler is
			// removed between the check and the call.
			EventHandler handler = WeldingRobotChanged;
			if (handler != null)
				handler(sender, e);
		}

		#endregion //Private functions
	}
}
