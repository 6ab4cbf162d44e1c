namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell
{
    /// <summary>
    /// Message published when a menu's contents change.
    /// </summary>
    public class MenuChangedMessage
    {
        /// <summary>
        /// The instance that published the menu change.
        /// </summary>
        public object Sender { get; set; }
    }
}
