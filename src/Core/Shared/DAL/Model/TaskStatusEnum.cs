namespace NordeRex.Core.Shared.DAL.Model
{
    /// <summary>
    /// Status of a farm task, stored in FarmTask.StatusID.
    /// </summary>
    public enum TaskStatusEnum
    {
        Open = 1
    }
}
