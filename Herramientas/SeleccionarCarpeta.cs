using System;
using System.Windows.Forms;

namespace Herramientas
{
    /// <summary>
    /// Folder picker used by GenerarPDF and Validar: ShowDialog returns true when a folder was
    /// chosen, and FileName holds its path.
    /// </summary>
    public class SeleccionarCarpeta
    {
        public string Title { get; set; }
        public string FileName { get; set; }

        public bool ShowDialog(IntPtr hWndOwner)
        {
            using (FolderBrowserDialog dialogo = new FolderBrowserDialog())
            {
                dialogo.Description = Title;
                dialogo.SelectedPath = FileName;
                if (dialogo.ShowDialog() != DialogResult.OK)
                    return false;
                FileName = dialogo.SelectedPath;
                return true;
            }
        }
    }
}
