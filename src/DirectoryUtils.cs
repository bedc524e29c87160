using System;
using System.IO;

public static class DirectoryUtils
{
    /// <summary>
    /// Copies the folder's files, and its sub-folders when asked, over any file of the same name;
    /// returns a line that says what was copied or why it could not be.
    /// </summary>
    public static string DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
    {
        if (!Directory.Exists(sourceDirName))
        {
            return "source folder not found: " + sourceDirName;
        }
        try
        {
            return CopieDossier(new DirectoryInfo(sourceDirName), destDirName, copySubDirs) + " files copied";
        }
        catch (Exception e)
        {
            return "copy failed: " + e.Message;
        }
    }

    private static int CopieDossier(DirectoryInfo source, string destination, bool copySubDirs)
    {
        Directory.CreateDirectory(destination);
        int nbFichiers = 0;
        foreach (FileInfo fichier in source.GetFiles())
        {
            fichier.CopyTo(Path.Combine(destination, fichier.Name), true);
            nbFichiers++;
        }
        if (copySubDirs)
        {
            foreach (DirectoryInfo sousDossier in source.GetDirectories())
            {
                nbFichiers += CopieDossier(sousDossier, Path.Combine(destination, sousDossier.Name), true);
            }
        }
        return nbFichiers;
    }
}
