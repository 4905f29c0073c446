/*
 * Stores the list of Scenario objects under the storage key "scenarios" through StorageHandler,
 * creating a new handler on every call. Add, DeleteLocalScenario and FindById each reload the
 * whole list with Load instead of keeping it in memory, so each call sees what is currently
 * stored. Add and DeleteLocalScenario then write the whole list back with Save. Delete removes the
 * stored key entirely, after which Load returns an empty list.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using Models;

namespace Services
{
    public class LocalScenariosManager
    {
        public static List<Scenario> Load()
        {
            StorageHandler storageHandler = new StorageHandler();
            var data = storageHandler.LoadData("scenarios");
            // When nothing is stored, LoadData's null becomes an empty list, so Load never returns
            // null; otherwise the stored object is cast to List<Scenario>.
            if (data != null) return (List<Scenario>)data;
            else return new List<Scenario>();
        }

        public static void Save(List<Scenario> scenarios)
        {
            StorageHandler storageHandler = new StorageHandler();
            storageHandler.SaveData(scenarios, "scenarios");
        }

        public static List<Scenario> Add(Scenario scenario)
        {
            List<Scenario> scenarios = LocalScenariosManager.Load();
            for (int i = 0; i < scenarios.Count; i++)
            {
                // Scenarios are matched by id alone; if the id already exists, the loaded list
                // comes back unchanged and nothing is saved, so the list never holds two entries
                // with the same id.
                if (scenario.id == scenarios[i].id)
                {
                    return scenarios;
                }
            }
            scenarios.Add(scenario);
            LocalScenariosManager.Save(scenarios);
            return scenarios;
        }

        public static void DeleteLocalScenario(Scenario scenario)
        {
            List<Scenario> scenarios = LocalScenariosManager.Load();
            for (int i = 0; i < scenarios.Count; i++)
            {
                if (scenario.id == scenarios[i].id)
                {
                    // Only the first match is removed, and the loop stops because RemoveAt shifts
                    // later indices down.
                    scenarios.RemoveAt(i);
                    break;
                }
            }
            // The list is saved even when no id matched.
            LocalScenariosManager.Save(scenarios);
        }

        public static void Delete()
        {
            StorageHandler storageHandler = new StorageHandler();
            storageHandler.DeleteData("scenarios");
        }

        public static Scenario FindById(int scenarioId)
        {
            List<Scenario> scenarios = LocalScenariosManager.Load();
            for (int i = 0; i < scenarios.Count; i++)
            {
                if (scenarioId == scenarios[i].id)
                {
                    return scenarios[i];
                }
            }
            // Returns null when no stored scenario has this id.
            return null;
        }
    }
}
