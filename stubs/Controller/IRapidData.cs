// Stand-in for the robot controller's SDK: a RAPID value that reads and writes its literal text.
namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    public interface IRapidData
    {
        void FillFromString(string newValue);

        string ToString();
    }
}
