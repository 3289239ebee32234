/*
 * Holds only a task's numeric id, as a public field.
 */
namespace Alnonex.Plugins.MmTrade.Model
{
    public class SelectedTaskInfo
    {
        public int TaskId;
    }
}
