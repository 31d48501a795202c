// Stand-in for the robot controller's SDK: the configuration database (domain/type/instance/attribute).

namespace DRAVEVIO.Robotics.Controllers.ConfigurationDomain
{
    public class ConfigurationDatabase
    {
        private readonly ControllerState _state;

        internal ConfigurationDatabase(ControllerState state)
        {
            _state = state;
        }

        /// <summary>Reads {domain, type, instance, attribute}; a missing entry throws a GeneralException.</summary>
        public string Read(params string[] path)
        {
            string value;
            lock (_state.Lock)
            {
                if (!_state.Config.TryGetValue(ControllerState.ConfigKey(path[0], path[1], path[2], path[3]), out value))
                {
                    throw new GeneralException("Configuration " + string.Join("/", path) + " does not exist");
                }
            }
            return value;
        }
    }
}
