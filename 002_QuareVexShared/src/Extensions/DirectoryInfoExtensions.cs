/*
 * Copies a template source tree into a destination folder and tailors the copy to one application.
 * Directories are created first and files are then copied with overwrite; both passes skip git
 * metadata paths and replace the BlazorTemplate token in paths with the application name. A final
 * pass over every destination file rewrites the template name in three casings, swaps two
 * localhost ports for random ones and replaces a placeholder password with a random one.
 */
using System;
using System.IO;

namespace QuareVex.Shared.Extensions
{
    public static class DirectoryInfoExtensions
    {

        public static void CopyFilesFromRepo(this DirectoryInfo directory, string destinationDir, string applicationName)
        {
            // Paths containing _git or .git are skipped unless they also contain .gitattributes or
            // .gitignore, because && binds before ||.
            foreach (string dirPath in Directory.GetDirectories(directory.FullName, "*", SearchOption.AllDirectories))
                if (!dirPath.ToLower().Contains("_git") && !dirPath.ToLower().Contains(".git") || (dirPath.ToLower().Contains(".gitattributes") || dirPath.ToLower().Contains(".gitignore")))
                    Directory.CreateDirectory(dirPath.Replace(directory.FullName, destinationDir)
                        .Replace(
                            "BlazorTemplate",
                            applicationName));

            // Runs after the directory pass so each destination folder already exists when
            // File.Copy writes into it.
            foreach (string newPath in Directory.GetFiles(directory.FullName, "*.*", SearchOption.AllDirectories))
                if (!newPath.ToLower().Contains("_git") && !newPath.ToLower().Contains(".git") || (newPath.ToLower().Contains(".gitattributes") || newPath.ToLower().Contains(".gitignore")))
                {
                    var destinationPath = newPath.Replace(directory.FullName, destinationDir);
                    destinationPath = destinationPath.Replace("BlazorTemplate",
                        applicationName);

                    File.Copy(newPath, destinationPath, true);
                }

            // Directory.Delete without the recursive flag throws if a matched folder still holds
            // entries.
            foreach (string dirPath in Directory.GetDirectories(destinationDir, "*_git2*", SearchOption.AllDirectories))
                Directory.Delete(dirPath);

            // The API port comes from 7000–14999 and the UI port from 5000–12999, because the
            // upper bound of Random.Next is exclusive.
            var r = new Random();
            var i = r.Next(7000, 15000);
            var apiPortNumber = i.ToString();
            i = r.Next(5000, 13000);
            var uiPortNumber = i.ToString();

            // The password is the first 10 hex characters of a new GUID with its dashes removed.
            var password = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 10);
            foreach (string newPath in Directory.GetFiles(destinationDir, "*.*", SearchOption.AllDirectories))
                if (!newPath.ToLower().Contains("_git") && !newPath.ToLower().Contains(".git") || (newPath.ToLower().Contains(".gitattributes") || newPath.ToLower().Contains(".gitignore")))
                {
                    var fileText = File.ReadAllText(newPath);
                    var originalText = fileText;
                    fileText = fileText.Replace("BlazorTemplate", applicationName);
                    fileText = fileText.Replace("blazortemplate", applicationName.ToLower());
                    fileText = fileText.Replace("BLAZORTEMPLATE", applicationName.ToUpper());
                    fileText = fileText.Replace("localhost:7047", "localhost:" + apiPortNumber);
                    fileText = fileText.Replace("localhost:5047", "localhost:" + uiPortNumber);
                    fileText = fileText.Replace("Password$1", password);
                    if (fileText != originalText)
                        File.WriteAllText(newPath, fileText);
                }
        }
    }
}
