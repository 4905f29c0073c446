/*
 * Binds one row of a scenario list to a Scenario. CollectViews finds the image and text children,
 * by name, under the row's first child. UpdateViews then writes the scenario's name, description,
 * view count and organization into them, and passes the scenario to the row's OnItemEvent when the
 * row has one.
 */
using Common;
using Models;
using Services;
using UnityEngine;
using UnityEngine.UI;

public class BaseScenarioItem<TClientModel> : CAbstractViewsHolder where TClientModel : Scenario
{
    public Button button;
    public Image thumbnail;
    public Text company;
    public Text title;
    public Text description;
    public Text views;
    protected Scenario scenario;
    public OnItemEvent itemEvent;
    public override void CollectViews()
    {
        base.CollectViews();

        // Lookups use exact child names; a renamed child makes Find return null, and the
        // GetComponent call on it then throws.
        var thumbnailContainer = root.GetChild(0);
        thumbnail = thumbnailContainer.Find("Thumbnail").GetComponent<Image>();
        company = thumbnailContainer.Find("CompanyText").GetComponent<Text>();
        title = thumbnailContainer.Find("TitleText").GetComponent<Text>();
        description = thumbnailContainer.Find("DescriptionText").GetComponent<Text>();
        views = thumbnailContainer.Find("ViewCountText").GetComponent<Text>();
        itemEvent = root.GetComponent<OnItemEvent>();
    }

    public virtual void UpdateViews(TClientModel dataModel)
    {
        UpdateScores(dataModel);
    }

    private void UpdateScores(Scenario scenario)
    {
        this.scenario = scenario;
        title.text = scenario.name;
        description.text = scenario.description;
        views.text = UtilService.AddrNumber(scenario.viewCount, 2.0) + " views";
        if (!string.IsNullOrEmpty(scenario.organizationName))
        {
            company.text = "by " + scenario.organizationName;
        }
        // The Unity object-to-bool check skips rows that have no OnItemEvent component.
        if (itemEvent)
        {
            itemEvent.SetScenario(scenario);
        }
    }
}
