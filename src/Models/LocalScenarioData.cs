/*
 * A ScrollData source built from a scenario list passed to the constructor. LoadScenarios appends
 * that list to the inherited Scenarios collection, records page 0 with totalElements equal to the
 * list's count, then calls the optional callback.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Models {
    [System.Serializable]
    public class LocalScenarioData : ScrollData {
        public List<Scenario> LocalScenarios { get; set; }
        public LocalScenarioData(List<Scenario> Local) {
            LocalScenarios = Local;
        }
        public override IEnumerator LoadScenarios(System.Action method = null) {
            // Yields once first, so when the method runs as a coroutine the work and the callback
            // happen a frame later.
            yield return null;
            Debug.Log("LocalScenarioData:LoadScenarios");
            AddLocalScenarioToMyScenarios();
            pagination = new Pagination();
            pagination.totalElements = LocalScenarios.Count;
            pagination.page = 0;
            method?.Invoke();
        }
        /// <summary>
        /// Appends without clearing or checking duplicates, so each call adds every scenario again.
        /// </summary>
        public void AddLocalScenarioToMyScenarios() {
            if (LocalScenarios != null) {
                foreach (var scenario in LocalScenarios) {
                    Scenarios.Add(scenario);
                }
            }
        }
    }
}
