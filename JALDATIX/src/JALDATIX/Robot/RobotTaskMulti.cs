/*
 * An automatic robot task kind with no behaviour beyond RobotTaskAuto.
 */
namespace JALDATIX.Robot
{
    public class RobotTaskMulti : RobotTaskAuto
    {
    }
}
