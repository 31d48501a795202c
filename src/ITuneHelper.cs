using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Reflection;
using System.Collections;
using DRAVEVIO.Robotics.Taf.Base;

namespace DRAVEVIO.Robotics.Processes.Arc
{
	/// <summary>
	/// Handles the connection between the default xml file "iTune.xml", the loading of external assemblies 
	/// and the creation of all the ITune objects.
	/// </summary>
	public class ITuneHelper : IDisposable	
	{
        /// <summary>
        /// Constructor.
        /// </summary>
		public ITuneHelper()
		{
            
		}

        /// <summary>
        /// Destructor.
        /// </summary>
        ~ITuneHelper()
        {
            // Only the public Dispose releases the plug-ins. From the finalizer nothing is
            // disposed.
            Dispose(false);
        }

        #region Public Methods

        /// <summary>
		/// Method that inits the members of the ITuneHelper class
		/// </summary>
		/// <returns>True if the helper class init was succesfull</returns>
		public bool Init()
		{
			XmlTextReader _xmlReader = null;
			try
			{
				// Init must run before GetITuneHandles; without it that method finds no list and
				// returns null. Calling Init again starts a new list.
				_tuningAssemblies = new ArrayList();
				_xmlDoc = new XmlDocument();
				// read in the ITune xml file
				_xmlReader = 	new XmlTextReader(GetXmlFileDirectory() + "ITune.xml");
				// With no resolver, external DTDs and entities are not fetched while loading.
				_xmlReader.XmlResolver = null;
				// Any failure here, a missing file included, makes Init return false.
				_xmlDoc.Load(_xmlReader);

				// assemble the XML Document
				AssembleXml();

				// After this point only the parsed entries in _tuningAssemblies are kept.
				_xmlDoc = null;
				
				return true;
			}
			catch(Exception ex1)
			{
				ex1 = null;
				return false;
			}
			finally
			{
				// close the reader, also when the file could not be read
				if (_xmlReader != null)
				{
					_xmlReader.Close();
				}
			}
		}

		/// <summary>
		/// Method for returning all iTune objects created from the default Xml file
		/// </summary>
		/// <returns>An array of ITune objects. This is null if an error occured
		/// while fetching the objects or if there are none.</returns>
        public ITune[] GetITuneHandles()
		{
			try
			{
				// No entries gives null rather than an empty array, so callers must test for null.
				if (_tuningAssemblies.Count == 0)
				{
					return null;
				}
				// Each call creates new instances in XML order. Dispose only releases those from
				// the latest call.
				_iTuneObjs = new ITune[_tuningAssemblies.Count];
				// for each element in the array:
				// load the assembly and create an instance
				for (int i = 0; i <= _tuningAssemblies.Count - 1; i++)
				{
					// fetch the element at the index
					ITuneXmlElement _xmlNode = ((ITuneXmlElement)_tuningAssemblies[i]);
					// retrieve the assembly
					System.Reflection.Assembly _ass = 
                        DRAVEVIO.Robotics.Taf.Base.TafAssembly.Load(_xmlNode.LoadAssembly);
					// get the type of the assembly
					Type _type = _ass.GetType(_xmlNode.Class);
					// create an instance of the class, because we can load it dynamically!!!!!
					ITune _myObj = (ITune) Activator.CreateInstance(_type);
					// add the object to the ArrayList of ITune objects
					_iTuneObjs[i] = _myObj;
				}

				return _iTuneObjs;
			}
			catch(Exception ex1)
			{
				ex1 = null;
				// If loading an assembly, finding the type or the cast fails, the whole call
				// returns null. _iTuneObjs still holds the instances made so far, so Dispose
				// releases them.
				return null;
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Fetches the directory path to the Xml-File "ITune.xml"
		/// </summary>
		/// <returns>The directory path</returns>
		private string GetXmlFileDirectory()
		{
			try
			{
				StringBuilder _strBuilder = 
                    new StringBuilder(Path.GetDirectoryName(
                                  Assembly.GetExecutingAssembly().GetName().CodeBase));
				_strBuilder.Append("\\");
				// create the string up onwards to be accpeted as a path for the XML Document
				string _path = _strBuilder.ToString();
				// CodeBase is a file URI, so GetDirectoryName leaves a "file:" prefix. Remove(0,
				// 6) drops it with the one separator after it, and GetFullPath normalizes the
				// rest.
				if( _path.StartsWith("file:"))
					_path = _path.Remove(0, 6);
				_path = System.IO.Path.GetFullPath(_path);
				return _path;
			}
			catch (Exception ex1)
			{
				// The empty result makes Init look for "ITune.xml" relative to the current
				// directory.
				ex1 = null;
				// return an empty path if we fail
				return String.Empty;
			}
		}

		/// <summary>
		/// Method that assembles the Xml-File.
		/// </summary>
		private void AssembleXml()
		{
			try
			{
				// fetch all tuning elements from the xml doc
				_xmlNodeList = _xmlDoc.GetElementsByTagName(
					"ITune");
				// Only the first ITune element is read. Each of its child nodes names one plug-in.
				_xmlNodeList = _xmlNodeList[0].ChildNodes;
				// save all elements in a list we know!!!
				for(int i=0; i<= _xmlNodeList.Count - 1; i++)
				{
					// Every child needs LoadAssembly and Class attributes. A node without them
					// ends the loop through the catch below, keeping only entries read before it,
					// and Init still returns true.
					_ituneElement.Name = _xmlNodeList[i].Name;
					_ituneElement.LoadAssembly = 
						_xmlNodeList[i].Attributes.GetNamedItem(
							"LoadAssembly").Value;
					_ituneElement.Class = 
						_xmlNodeList[i].Attributes.GetNamedItem(
							"Class").Value;

					// addd the object to list of assemblies
					_tuningAssemblies.Add(_ituneElement);

				}
			}
			catch (Exception ex1)
			{
				ex1 = null;
			}
		}
		#endregion

        #region Dispose Pattern

        /// <summary>
        /// The dispose pattern dispose method
        /// </summary>
        /// <param name="disposing">true if the object is to be disposed, false if it is
        /// disposed by the Garbage Collector</param>
        private void Dispose(bool disposing)
        {
            try
            {
                // We do not want to dispose twice
                if (!_disposed)
                {
                    // Indicate that this method has been called
                    // so that it will ignore all calls beyond this point
                    _disposed = true;

                    // If this method is called by the public Dispose() method
                    // (disposing == true) then release managed resources
                    if (disposing)
                    {
                        // Call dispose on all tune objects
                        if (_iTuneObjs != null)
                        {
                            foreach (DRAVEVIO.Robotics.Processes.Arc.ITune ituneObj in _iTuneObjs)
                            {
                                // Null slots, left when creation stopped partway, are skipped.
                                if (ituneObj != null)
                                {
                                    ituneObj.Dispose();
                                }
                            }
                            _iTuneObjs = null;
                        }

                        // Dispose managed object.
                        _tuningAssemblies = null;
                    }
                }
            }
            catch (Exception ex)
            {
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.TraceHandledSystemExceptions(this, "Dispose", ex);
            }
        }
    
        /// <summary>
        /// Dispose 
        /// </summary>
        public void Dispose()
        {
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue 
            // and prevent finalization code for this object
            // from executing a second time.

            // Call Dispose(bool disposing) with disposing=true
            Dispose(true);

            // Request that the system not call the finalizer method for
            // the specified object.
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Instance Variables
        /// <summary>
		/// The xmldocument
		/// </summary>
		private XmlDocument _xmlDoc;

		/// <summary>
		/// The xmlnodelist 
		/// </summary>
		private XmlNodeList _xmlNodeList;

		/// <summary>
		/// An xml ITune element
		/// </summary>
		private ITuneXmlElement _ituneElement;

		/// <summary>
		/// An ArrayList of ITunes xml elements
		/// </summary>
		private ArrayList _tuningAssemblies;

		/// <summary>
		/// Array of all the ITune objects
		/// </summary>
		private ITune[] _iTuneObjs; 

        /// <summary>
        /// Used to determine if Dispose has already been called
        /// </summary>
        private bool _disposed;
        #endregion
	}
}
