/*
 * Covers application and release behaviour at two levels. ApplicationsPageTests creates records
 * through the client API services, renders the applications grid and drives the DevOps merge. Each
 * of its steps reads what the earlier service calls stored. ApplicationRulesTests renders no page.
 * It feeds DevOpsService canned HTTP answers and checks the edit model mapping on the entity
 * directly.
 */
using System.Net;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using QuareVex.Client.Services.Api.ApplicationReleases;
using QuareVex.Client.Services.Api.Applications;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Shared.Models.ApplicationReleases;
using QuareVex.Shared.Models.Applications;
using QuareVex.Shared.Models.Clients;
using Telerik.DataSource;
using ApplicationsIndex = QuareVex.Client.Pages.Application.Index;
using Xunit;

namespace QuareVex.Tests;

// The applications page lists what the application service made, and offers the release once one deploys it.
public class ApplicationsPageTests : ClientPageContext
{
    [Fact]
    public async Task An_application_lists_with_its_client_and_shows_its_release()
    {
        var client = new ClientEditViewModel { Name = "Acme" };
        // The test relies on Create filling in each model's Id, which the application and the
        // release below use as references.
        await Services.GetRequiredService<ClientService>().Create(client);
        var application = new ApplicationEditModel { Name = "Portal", ClientId = client.Id, IsActive = true };
        await Services.GetRequiredService<ApplicationService>().Create(application);

        var page = Render<ApplicationsIndex>();
        // Retries until the first grid row's first two cells show the application's name and then
        // its client's name.
        page.WaitForAssertion(() => Assert.Equal(["Portal", "Acme"], page.FindAll("table tbody tr td").Take(2).Select(c => c.TextContent.Trim())), TimeSpan.FromSeconds(10));
        // No release deploys the application yet, so no View Release link exists.
        Assert.Empty(page.FindAll("[title='View Release']"));

        await Services.GetRequiredService<ApplicationReleaseService>().Create(new ApplicationReleaseEditModel
        {
            Name = "Spring Release", ClientId = client.Id,
            Deployments = [new ApplicationReleaseDeploymentEditModel { ApplicationId = application.Id, ApplicationName = "Portal", DeploymentType = "Release" }]
        });
        // The grid is not told of the new release, so Clear makes it load again and the release
        // can show.
        page.FindAll("button").First(b => b.TextContent == "Clear").Click();

        // Exactly one green View Release icon appears, for the application that the release now
        // deploys.
        page.WaitForAssertion(() => Assert.Single(page.FindAll("[title='View Release'] i.text-success")), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task A_deployment_misses_its_repositorys_develop_commits_until_merged()
    {
        // The team project and repository ids tie the application to the DevOps data that the
        // release's commit queries read.
        var application = new ApplicationEditModel { Name = "Dock Web", IsActive = true, DevOpsTeamProjectId = "tp-harbor", DevOpsRepositoryId = "repo-dock-web" };
        await Services.GetRequiredService<ApplicationService>().Create(application);
        var releases = Services.GetRequiredService<ApplicationReleaseService>();
        var release = new ApplicationReleaseEditModel { Name = "Winter Release", Deployments = [new ApplicationReleaseDeploymentEditModel { ApplicationId = application.Id, DeploymentType = "Release" }] };
        await releases.Create(release);
        var filter = new ApplicationReleaseCommitsGridFilterModel { ReleaseId = release.Id, DataSourceRequest = new DataSourceRequest() };
        // Before the merge, the deployment misses three of its repository's develop commits.
        Assert.True(await releases.HasMissingCommits(release.Id));
        Assert.Equal(3, (await releases.GetMissingCommitsGrid(filter)).TotalItemCount);

        // Merges develop into the release's first and only deployment, which is fetched again to
        // get its stored Id.
        await Services.GetRequiredService<DevOpsService>().MergeDevelopIntoDeployment((await releases.GetById(release.Id)).Deployments[0].Id);

        Assert.False(await releases.HasMissingCommits(release.Id));
        // After the merge none are missing, and the same three commits are listed as the release's
        // commits.
        Assert.Equal((0, 3), ((await releases.GetMissingCommitsGrid(filter)).TotalItemCount, (await releases.GetCommitsGrid(filter)).TotalItemCount));
    }
}

// The rules the release pages rest on.
public class ApplicationRulesTests
{
    /// <summary>
    /// Answers every request with the same status and body, whatever was asked, so each case
    /// controls exactly what DevOpsService reads.
    /// </summary>
    private sealed class Answer(HttpStatusCode status, string body) : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
            Task.FromResult(new HttpResponseMessage(status) { Content = new StringContent(body) });
    }

    /// <summary>
    /// OK with an empty body allows the merge with no reason. BadRequest with a body refuses it and
    /// gives that body as the reason. Conflict with an empty body refuses it with no reason.
    /// </summary>
    [Theory]
    [InlineData(HttpStatusCode.OK, "", true, null)]
    [InlineData(HttpStatusCode.BadRequest, "A merge is running", false, "A merge is running")]
    [InlineData(HttpStatusCode.Conflict, "", false, null)]
    public async Task CanMergeDevelopIntoRelease_AnErrorBeatsTheStatus(HttpStatusCode status, string body, bool canMerge, string? reason)
    {
        // The base address lets relative request paths resolve, and a null logger discards the
        // service's logging.
        var devOps = new DevOpsService(new HttpClient(new Answer(status, body)) { BaseAddress = new Uri("http://localhost/") }, NullLogger<ApplicationService>.Instance);

        Assert.Equal((canMerge, reason), await devOps.CanMergeDevelopIntoRelease("r1"));
    }

    [Fact]
    public void ApplyChangesFrom_CopiesTheEditedFieldsAndKeepsTheTenant()
    {
        // TenantId and DeploymentHour are set before the copy, so the test can show they survive
        // it.
        var application = new QuareVex.Shared.Entities.Application { TenantId = "t1", DeploymentHour = 20 };

        application.ApplyChangesFrom(new ApplicationEditModel { Id = "a1", Name = "Portal", IsActive = true, ClientId = "c1", DevOpsRepositoryId = "repo", SlackChannelIdForBuildEvents = "C1" });

        Assert.Equal(("a1", "Portal", true, "c1", "repo", "C1"), (application.Id, application.Name, application.IsActive, application.ClientId, application.DevOpsRepositoryId, application.SlackChannelIdForBuildEvents));
        Assert.Equal(("t1", 20), (application.TenantId, application.DeploymentHour));
    }
}
