/*
 * Uses BaseScenarioItem with the plain Scenario model and adds nothing.
 */
using Models;
using UnityEngine;
using UnityEngine.UI;

public class ClientViewsHolder : BaseScenarioItem<Scenario>
{
}
