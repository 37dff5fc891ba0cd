/*
 * Forwards tray icon and balloon tip requests to the registered HideForm, and does nothing until
 * SetHideFormInstance has supplied one.
 */
using System.Drawing;

namespace Sony.SDScanUtility
{
    internal class HideFormController
    {
        public static HideFormController Instance
        {
            get { return _Instance; }
        }
        private HideFormController()
        {
        }
        public void SetHideFormInstance(HideForm instance)
        {
            HideFormInstance = instance;
        }

        /// <summary>
        /// Readable by other controllers, for example as the owner form for update checks; it is
        /// assigned only through SetHideFormInstance.
        /// </summary>
        public HideForm HideFormInstance { get; private set; }

        public void UpdateTaskTaryIcon(Icon icon)
        {
            if (HideFormInstance != null)
            {
                HideFormInstance.UpdateTaskTaryIcon(icon);
            }
        }

        public void ShowBalloonTip(string tipText = "") 
        {
            if (HideFormInstance != null)
            {
                HideFormInstance.ShowBalloonTip(tipText);
            }
        }

        private static HideFormController _Instance = new HideFormController();
    }
}
