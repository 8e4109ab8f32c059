// PhoebeView: a stand-in for the viewer PhoebeView.exe that Phoebe.exe starts. It is not the real
// viewer; it does only what Phoebe's code asks of it: show the picture named by its last argument.
// Shipped beside Phoebe.exe.
// Started as:  PhoebeView.exe Phoebe Net <albumId> <user> "<file>"   (View in a net album)
//              PhoebeView.exe Phoebe Local <folderGuid> "<file>"     (a local folder)
//              PhoebeView.exe Phoebe Chose <albumGuid> "<file>"      (a curated album)
//              PhoebeView.exe "/Auto" "<file>"                       (a picture file opened from the shell)
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PhoebeView
{
    public static class PhoebeView
    {
        [STAThread]
        private static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                return;
            }
            string sFile = args[args.Length - 1];
            Image image = null;
            try
            {
                // read whole, so the file is not held open while it is shown
                image = Image.FromStream(new MemoryStream(File.ReadAllBytes(sFile)));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, sFile);
                return;
            }

            Application.EnableVisualStyles();
            Form form = new Form();
            form.Text = Path.GetFileName(sFile);
            form.ClientSize = new Size(Math.Min(image.Width, 1024), Math.Min(image.Height, 768));
            form.StartPosition = FormStartPosition.CenterScreen;
            form.BackgroundImage = image;
            form.BackgroundImageLayout = ImageLayout.Zoom;
            Application.Run(form);
        }
    }
}
