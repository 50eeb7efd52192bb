using System.Windows.Forms;


namespace Rendavan.Gui.Util
{
    /// <summary>
    /// Defines the contract to be implemented for any
    /// progress screen to be shown by the <see cref="Rendavan.Sdk.Core.ProgressThread"/>.
    /// </summary>
    public interface ProgressScreen
    {
        /// <summary>
        /// Sets the <see cref="Rendavan.Sdk.Core.ProgressThread"/>.
        /// </summary>
        ProgressThread ProgressThread
        {
            // Write-only, so a screen can be given its ProgressThread but callers cannot read it
            // back through this contract.
            set;
        }

        #region setters/getters

        /// <summary>
        /// Shows the step bold or not.
        /// </summary>
        void SetBoldStep(int which, bool bold);
        /// <summary>
        /// Sets the icon to the step.
        /// </summary>
        void SetStepImage(int which, Rendavan.Gui.CustomComponents.Step.StepImage image);
        /// <summary>
        /// Sets the current install number as in PackageListProgress
        /// </summary>
        /// <param name="current">the package about to be installed</param>
        /// <param name="total">total of packages to be installed</param>
        /// <param name="progress">% based on the (total-current/total)</param>
        void SetInstallNumber(int current, int total, int progress);
        /// <summary>
        /// Nos expone el porcentaje de instalacion (en caso de existir una barra) del paquete, y, de ser necesario, se ejecutan cada
        /// una de las acciones que lo representan.
        /// </summary>
        int Percentaje
        {
            // Write-only, like the other progress setters here, so a screen only receives values
            // and never reports them back.
            set;
        }
        /// <summary>
        /// Nos expone el porcentaje de instalacion (en caso de existir una barra) del paquete, y, de ser necesario, se ejecutan cada
        /// una de las acciones que lo representan.
        /// </summary>
        /// <param name="downloaded">cantidad ya descargada</param>
        /// <param name="total">total del paquete</param>
        /// <param name="remaining">tiempo restante</param>
        void SetPercentaje(int val, string downloaded, string total, string remaining);
        /// <summary>
        /// Sets the current package being installed
        /// </summary>
        string InstallingUpdate
        {
            // Takes the name of the package currently being installed, for display.
            set;
        }
        /// <summary>
        /// Sets the overall progress value.
        /// </summary>
        int OverallProgress
        {
            // OverallProgress is separate from Percentaje, so per-package progress and overall
            // progress are set independently.
            set;
        }
        /// <summary>
        /// Sets the progress image.
        /// </summary>
        System.Drawing.Image ProgressImage
        {
            // Write-only, so the current progress image cannot be read back through this contract.
            set;
        }
        #endregion
        /// <summary>
        /// Invokes a method from the UI thread
        /// </summary>
        void InvokeMethod(MethodInvoker invoker);
        /// <summary>
        /// Activates any thread implemented by the UI
        /// </summary>
        void Start();
        /// <summary>
        /// Stops the currently start thread
        /// </summary>
        void Cancel();
    }
}
