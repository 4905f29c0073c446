using Services;
using UnityEngine;
using Xunit;

public class SignInTests
{
    [Fact]
    public void ValidUserReachesTheScenarioListsWithAStoredUser()
    {
        using (var app = new App())
        {
            app.SignIn("learner@example.com", "learner123");
            Assert.Equal("learner@example.com", UserControl.control.user.email);
            Assert.Equal("Lee Learner", App.TextOf("FullName"));
        }
    }
}
