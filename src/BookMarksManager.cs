/*
 * Keeps scenario bookmarks in a dictionary keyed by scenario id and mirrors it to one file through
 * ObjectSerializer. The constructor loads that file. Each change is written back at once by
 * SaveBookMarks, which serializes the whole dictionary to the path given at construction: an add,
 * a removal, or the dropping of an outdated entry.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using TalnoFen;

public class BookMarksManager
{
    public Dictionary<string, BookMarkScenarioDataSharable> bookMarksDict;
    string filePath;

    public BookMarksManager(string filePath)
    {
        this.filePath = filePath;
        // Loading in the constructor means bookMarksDict is always set.
        LoadBookMarks(filePath);
    }

    public bool IsBookMarksAvailable(string scenarioId, string publishDate)
    {
        if (bookMarksDict == null)
            return false;

        if (!bookMarksDict.ContainsKey(scenarioId))
        {
            return false;
        }
        else
        {
            if (bookMarksDict[scenarioId] == null)
                return false;

            // A bookmark counts only when its stored publish date equals the caller's exactly. An
            // empty stored date or any mismatch deletes the entry and saves, so a bookmark made
            // against another publish date is dropped. A missing or null entry just returns false
            // and leaves the file as it is.
            if (!string.IsNullOrEmpty(bookMarksDict[scenarioId].publishDate)
                && bookMarksDict[scenarioId].publishDate.Equals(publishDate))
            {
                return true;
            }
            else
            {
                bookMarksDict.Remove(scenarioId);
                SaveBookMarks();
                return false;
            }
        }
    }

    public void RemoveBookMark(string scenarioId)
    {
        if (bookMarksDict == null)
        {
            return;
        }
        if (bookMarksDict.ContainsKey(scenarioId))
        {
            bookMarksDict.Remove(scenarioId);
            SaveBookMarks();
        }
    }

    public void AddBookMark(BookMarkScenarioDataSharable bookMarkScenarioData)
    {
        // The dictionary stores what DeepClone returns rather than the caller's object, and any
        // entry with the same scenario id is replaced.
        bookMarkScenarioData = bookMarkScenarioData.DeepClone();
        if (bookMarksDict == null)
        {
            LoadBookMarks(filePath);
        }
        bookMarksDict[bookMarkScenarioData.scenarioId] = bookMarkScenarioData;
        SaveBookMarks();
    }

    public void SaveBookMarks()
    {
        ObjectSerializer.SaveObject(bookMarksDict, filePath);
    }

    public void LoadBookMarks(string bookmarkFilePathFull)
    {

        if (File.Exists(bookmarkFilePathFull))
        {
            // If the file holds null JSON, the dictionary starts empty.
            bookMarksDict = ObjectSerializer.LoadObject<Dictionary<string, BookMarkScenarioDataSharable>>(bookmarkFilePathFull) ?? new Dictionary<string, BookMarkScenarioDataSharable>();
        }
        else
        {
            bookMarksDict = new Dictionary<string, BookMarkScenarioDataSharable>();
        }
    }

    internal BookMarkScenarioDataSharable GetBookmarkData(string scenarioId)
    {
        if (bookMarksDict != null && bookMarksDict.ContainsKey(scenarioId))
        {
            // The stored object itself is returned, so edits to it change the dictionary and reach
            // the file on the next save.
            return bookMarksDict[scenarioId];
        }
        return null;
    }
}
