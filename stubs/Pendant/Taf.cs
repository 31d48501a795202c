// Stand-in for the pendant's application framework: view hosting contracts and assembly loading (Taf.Base).
using System;
using System.IO;
using System.Reflection;

namespace DRAVEVIO.Robotics.Taf.Base
{
    /// <summary>Called by the host when the view gains or loses focus.</summary>
    public interface ITacActivation
    {
        void Activate();
        void Deactivate();
    }

    /// <summary>Called by the host after creating the view and before closing it.</summary>
    public interface ITacSetup
    {
        bool Install(object tafSite, object initData);
        void Uninstall();
    }

    /// <summary>The host site handed to a view on Install.</summary>
    public interface ITafSite
    {
    }

    public enum TacContainerType
    {
        WIZARD
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TacAttribute : Attribute
    {
        public TacAttribute(TacContainerType containerType, string textId, string imagePath)
        {
        }
    }

    /// <summary>Registers a view on the start panel; the host creates TypeFullName from AssemblyName.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TacStartPanelInfoAttribute : Attribute
    {
        public TacStartPanelInfoAttribute(string textId, string assemblyName, string typeFullName)
        {
            AssemblyName = assemblyName;
            TypeFullName = typeFullName;
        }

        public string AssemblyName { get; private set; }
        public string TypeFullName { get; private set; }
        public string ItemTag { get; set; }
        public string ResourceBaseName { get; set; }
        public string ResourceAssembly { get; set; }
        public string ImagePath { get; set; }
    }

    public static class TacStartPanelItemTag
    {
        public const string ARC = "ARC";
    }

    public static class TafAssembly
    {
        /// <summary>Loads an assembly file from the folder of the pendant framework assembly.</summary>
        public static Assembly Load(string assemblyFile)
        {
            string dir = Path.GetDirectoryName(typeof(TafAssembly).Assembly.Location);
            return Assembly.LoadFrom(Path.Combine(dir, assemblyFile));
        }
    }
}
