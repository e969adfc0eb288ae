namespace tordaVel.Player.UI.Controllers
{
    /// <summary>
    /// A screen that shows a list.
    /// </summary>
    public interface IListController
    {
    }

    /// <summary>
    /// A list screen whose items have an order of their own.
    /// </summary>
    public interface ISortableListController
    {
    }
}
