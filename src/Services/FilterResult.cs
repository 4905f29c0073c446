/*
 * Holds two string lists: filtered zip files and folders to delete.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Services
{
    public class FilterResult
    {
        public List<string> filteredZipFiles;
        public List<string> foldersToDelete;
    }
}
