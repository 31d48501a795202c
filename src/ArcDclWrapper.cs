/*
 * Wraps one controller connection shared by every instance, for reading and writing I/O signals
 * and RAPID data and for searching RAPID symbols. The first wrapper built creates the static
 * Controller, and it is disposed when the reference count falls to zero. All changes to that count
 * happen under a lock. Each public method fetches a Signal, RapidData or Task handle, uses it and
 * disposes it. GeneralException goes to ExceptionHandler.ReThrowException and any other exception
 * to GenerateException; if the handler returns, the method's default result stands.
 */
namespace DRAVEVIO.Robotics.Processes.Arc
{
	using System;
	using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
	using DRAVEVIO.Robotics.Controllers.RapidDomain;
	using DRAVEVIO.Robotics.Controllers;
	using DRAVEVIO.Robotics.Tps.Resources;
	using RapidData = DRAVEVIO.Robotics.Controllers.RapidDomain.RapidData;


    /// <summary>
    /// Every instance must be disposed, or left to the finalizer, so that the shared controller is
    /// released once the last instance is gone.
    /// </summary>
    public class ArcDclWrapper : IDisposable
	{
		#region Private Data

        /// <summary>
        /// Null until the first constructor runs, and reset to null when the count reaches zero, so
        /// a later constructor creates a fresh Controller.
        /// </summary>
        private static Controller _controller;
		/// <summary>
		/// Number of constructed instances that have not yet been disposed.
		/// </summary>
		private static int _refCount = 0;
		// Guards _refCount and _controller; the finalizer thread also disposes wrappers.
		private static readonly object _refLock = new object();
		/// <summary>
		/// Makes disposal happen once per instance, so calling Dispose and then running the
		/// finalizer cannot decrement the shared count twice.
		/// </summary>
		private bool _disposed = false;

		#endregion //Private Data

		#region Private Properties

        /// <summary>
        /// Both properties dereference the static controller; once the last wrapper is disposed it
        /// is null, and the resulting exception lands in a method's generic catch.
        /// </summary>
        private IOSystem _IOSystem { get { return _controller.IOSystem; } }
        private Rapid _Rapid { get { return _controller.Rapid; } }

		#endregion //Private Properties

		#region Construction

		/// <summary>
		/// Example: constructing two wrappers leaves the count at 2 and creates a single
		/// Controller.
		/// </summary>
		public ArcDclWrapper()
		{
			lock (_refLock)
			{
				_refCount++;
				if (_controller == null)
				{
					_controller = new Controller();
				}
			}

		}

		/// <summary>
		/// Destructor
		/// </summary>
		~ArcDclWrapper()
		{
			// The finalizer runs the same path as Dispose, so it also takes the static lock.
			Dispose(false);
		}

		#endregion //Construction

		#region Dispose Functions

		/// <summary>
		/// The disposing flag is not consulted, so explicit disposal and finalization run identical
		/// steps.
		/// </summary>
		private void Dispose(bool disposing)
		{
			try
			{
				lock (_refLock)
				{
					if (!_disposed)
					{
						_refCount--;
						// Example: with a count of 2, disposing one wrapper leaves 1 and keeps the
						// controller; disposing the second leaves 0 and disposes the controller.
						if (_refCount <= 0)
						{
							if (_controller != null)
							{
								_controller.Dispose();
								_controller = null;
							}
						}
						_disposed = true;
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.GenerateException(this, "Dispose", ex);
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// The count has already been decremented, so the finalizer is suppressed to avoid a
			// second pass.
			GC.SuppressFinalize(this);
		}

		#endregion //Dispose Functions

		#region Public Member Functions

		public void ReadSignal(string signalName, out double signalValue)
		{
			// Assigned before the try so the out parameter holds 0 when an exception is handled
			// and the method returns.
			signalValue = 0;

			try
			{
				// The Signal handle is disposed as soon as its value is read or written.
				using (DRAVEVIO.Robotics.Controllers.IOSystemDomain.Signal signal = _IOSystem.GetSignal(signalName))
				{
					signalValue = signal.SignalValue;
				}
			}
			catch (GeneralException ex)
			{
				ExceptionHandler.ReThrowException(this, "ReadSignal", ex);
			}
			catch (Exception ex)
			{
				ExceptionHandler.GenerateException(this, "ReadSignal", ex);
			}
		}

		public void WriteSignal(string signalName, double newValue )
		{
			try
			{
				using (DRAVEVIO.Robotics.Controllers.IOSystemDomain.Signal signal = _IOSystem.GetSignal(signalName))
				{
					signal.SignalValue = newValue;
				}
			}
			catch (GeneralException ex)
			{
				ExceptionHandler.ReThrowException(this, "WriteSignal", ex);
			}
			catch (Exception ex)
			{
				ExceptionHandler.GenerateException(this, "WriteSignal", ex);
			}
		}

		/// <summary>
		/// The url segments go straight to GetRapidData; the result is the value's string form, or
		/// "" when no data object is returned.
		/// </summary>
		public string ReadAwData(params string[] url)
		{
            DRAVEVIO.Robotics.Controllers.RapidDomain.IRapidData rapidData; 
			string strValue = "";
			try
			{
				DRAVEVIO.Robotics.Controllers.RapidDomain.RapidData awData = _Rapid.GetRapidData(url);
				// A C# using block on a null reference skips Dispose, so a null result is safe
				// here and is handled by the check below.
				using (awData)
				{
					if (awData != null)
					{
						rapidData = awData.Value;
						strValue = rapidData.ToString();
					}
				}
			}
			catch (GeneralException ex)
			{
				ExceptionHandler.ReThrowException(this, "ReadAwData", ex);
			}
			catch (Exception ex)
			{
				ExceptionHandler.GenerateException(this, "ReadAwData", ex);
			}

			return strValue;
		}

		/// <summary>
		/// Builds the path from the first empty argument. Example: task "T_ROB1" with module ""
		/// gives {T_ROB1, name}, and routine is then ignored. Only String.Empty shortens the path;
		/// null compares unequal to it and stays in the array.
		/// </summary>
		public string ReadAwData(string task, string module, string routine, string name)
		{
            DRAVEVIO.Robotics.Controllers.RapidDomain.RapidData awData = null;
            DRAVEVIO.Robotics.Controllers.RapidDomain.IRapidData value;
			string strValue = "";

			try
			{
				// Read the value
				if (task == String.Empty)
				{
					awData = _Rapid.GetRapidData(new string[] { name });
				}
				else if (module == String.Empty)
				{
					awData = _Rapid.GetRapidData(new string[] { 
											task, 
											name });
				}
				else if (routine == String.Empty)
				{
					awData = _Rapid.GetRapidData(new string[] { 
											task,
											module,
											name });
				}
				else
				{
					awData = _Rapid.GetRapidData(new string[] { 
											task, 
											module, 
											routine, 
											name });
				}

				if (awData != null)
				{
					value = awData.Value;
					strValue = value.ToString();
				}
			}
			catch (GeneralException ex)
			{
				ExceptionHandler.ReThrowException(this, "ReadAwData", ex);
			}
			catch (Exception ex)
			{
				ExceptionHandler.GenerateException(this, "ReadAwData", ex);
			}
			finally
			{
				if (awData != null)
				{
					awData.Dispose();
				}
				awData = null;
			}

			return strValue;
		}

		/// <summary>
		/// Fetches the current value to get an object of the right RAPID type, parses newValue into
		/// it with FillFromString, and assigns it back through Value.
		/// </summary>
		public void WriteAwData( string newValue, params string[] url )
		{
			try
			{
                DRAVEVIO.Robotics.Controllers.RapidDomain.RapidData awData = _Rapid.GetRapidData(url);
				using (awData)
				{
					if (awData != null)
					{
                        DRAVEVIO.Robotics.Controllers.RapidDomain.IRapidData data = awData.Value;
						data.FillFromString(newValue);
						awData.Value = data;
					}
				}
			}
			catch (GeneralException ex)
			{
				ExceptionHandler.ReThrowException(this, "WriteAwData", ex);
			}
			catch (Exception ex)
			{
				ExceptionHandler.GenerateException(this, "WriteAwData", ex);
			}
		}

		/// <summary>
		/// Uses the same path rules as the four-argument ReadAwData, then runs the same
		/// fill-and-assign steps as the params overload.
		/// </summary>
		public void WriteAwData( string newValue, string task, string module, string routine, string name )
		{
            DRAVEVIO.Robotics.Controllers.RapidDomain.RapidData awData = null;
            DRAVEVIO.Robotics.Controllers.RapidDomain.IRapidData rapidData;
			try
			{
				// Write the value
				if (task == String.Empty)
				{
					awData = _Rapid.GetRapidData(new string[] { name });
				}
				else if (module == String.Empty)
				{
					awData = _Rapid.GetRapidData(new string[] { 
														task, 
														name });
				}
				else if (routine == String.Empty)
				{
					awData = _Rapid.GetRapidData(new string[] { 
														task,
														module,
														name });
				}
				else
				{
					awData = _Rapid.GetRapidData(new string[] { 
														task, 
														module, 
														routine, 
														name });
				}

				if (awData != null)
				{
					rapidData = awData.Value;
					rapidData.FillFromString(newValue);
					awData.Value = rapidData;
				}
			}
			catch (GeneralException ex)
			{
				ExceptionHandler.ReThrowException(this, "WriteAwData", ex);
			}
			catch (Exception ex)
			{
				ExceptionHandler.GenerateException(this, "WriteAwData", ex);
			}
			finally
			{
				if (awData != null)
				{
					awData.Dispose();
				}
				awData = null;
			}
		}

		/// <summary>
		/// Used when doing a search among symbols
		/// </summary>
		public RapidSymbol[] GetDataByType(string taskName, string dataType, SymbolSearchMethod searchMethod)
		{
			// An empty regExp is passed as the pattern.
			return GetDataByType(taskName, dataType, searchMethod, "");
		}

		/// <summary>
		/// Used when doing a search among symbols
		/// </summary>
		public RapidSymbol[] GetDataByType( string taskName, string dataType, SymbolSearchMethod searchMethod, string regExp )
		{
			RapidSymbol[] aRapidSymbol = null;
			try
			{
				// The Task handle is disposed once the search has returned.
				using ( Task task=_Rapid.GetTask( taskName ) )
				{
					// Recursive search for global variables, persistents and constants of
					// dataType, using the caller's search method, with IsInUse and
					// LocalRapidSymbol both set to false.
					RapidSymbolSearchProperties sp = RapidSymbolSearchProperties.CreateDefault() ;
					sp.GlobalRapidSymbol = true;
					sp.IsInUse = false;
					sp.LocalRapidSymbol = false;
					sp.Recursive = true;
					sp.SearchMethod = searchMethod;
					sp.SymbolType = SymbolTypes.Variable | SymbolTypes.PersistentVariable | SymbolTypes.Constant;
					aRapidSymbol = task.SearchRapidSymbol( sp, dataType, regExp );
				}
			}
			catch ( GeneralException ex )
			{
				ExceptionHandler.ReThrowException( this, "GetDataByType", ex );
			}
			catch ( Exception ex )
			{
				ExceptionHandler.GenerateException( this, "GetDataByType", ex );
			}
			// Null when an exception was handled.
			return aRapidSymbol;
		}

		#endregion //Public Member Functions
	}
}
