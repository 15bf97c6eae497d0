/*
 * Removes an installed application from the folder this executable runs from, once the user
 * confirms. The cleanup steps run in a fixed order: stop running copies, remove the desktop
 * shortcuts, the Start Menu folder and the registry uninstall entry, then report success. Each
 * step has its own try block with an empty catch, so one failed step does not stop the later ones.
 * The install folder itself is deleted last by a hidden command shell that runs after this program
 * exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;

namespace LanmeTra
{
    static class Uninstaller
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            string installDir = Path.GetDirectoryName(Application.ExecutablePath);
            DialogResult result = MessageBox.Show(
                "Sigur doriți să dezinstalați aplicația „Evidența Cărților din Bibliotecă — LANMETRA” din:\n\n"
                    + installDir + "\n\nNotă: Toate fișierele din acest folder vor fi șterse.",
                "Dezinstalare — Evidența Cărților din Bibliotecă (LANMETRA)",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question
            );
            // Any answer other than Yes, including closing the dialog, leaves everything
            // untouched.
            if (result != DialogResult.Yes) return;
            try
            {
                // Each process gets up to 2000 ms to exit so its files are unlocked before
                // deletion. The inner catch lets the loop move on when one process cannot be
                // stopped.
                foreach (Process p in Process.GetProcessesByName("Biblioteca_Digitala")) { try { p.Kill(); p.WaitForExit(2000); } catch {} }
            }
            catch {}
            try
            {
                string desktopDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
                string shortcut = Path.Combine(desktopDir, "Evidența Cărților din Bibliotecă.lnk");
                if (File.Exists(shortcut)) File.Delete(shortcut);
            }
            catch {}
            try
            {
                string desktopDir = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                string shortcut = Path.Combine(desktopDir, "Evidența Cărților din Bibliotecă.lnk");
                if (File.Exists(shortcut)) File.Delete(shortcut);
            }
            catch {}
            try
            {
                string menuFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), "LANMETRA");
                if (Directory.Exists(menuFolder)) Directory.Delete(menuFolder, true);
            }
            catch {}
            try
            {
                // Passing false means an absent key raises no exception.
                Registry.LocalMachine.DeleteSubKeyTree(
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\LanmeTra_BibliotecaDigitala",
                    false
                );
            }
            catch {}
            MessageBox.Show(
                "Aplicația „Evidența Cărților din Bibliotecă — LANMETRA” a fost dezinstalată cu succes!",
                "Dezinstalare completă",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information
            );
            try
            {
                string parentDir = Path.GetDirectoryName(installDir);
                string args = string.Format(
                    "/C ping 127.0.0.1 -n 3 > nul & rmdir /S /Q \"{0}\" & rmdir \"{1}\" 2>nul",
                    installDir, parentDir
                );
                // The ping of three echoes gives a delay of about two seconds, so this program can
                // exit and release its executable first. The plain rmdir removes the parent folder
                // only if it is empty.
                var psi = new ProcessStartInfo("cmd.exe", args) { WindowStyle = ProcessWindowStyle.Hidden, CreateNoWindow = true };
                Process.Start(psi);
            }
            catch {}
        }
    }
}
