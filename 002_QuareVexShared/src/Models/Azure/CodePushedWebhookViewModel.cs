/*
 * Models an incoming webhook notification: an envelope with subscription, event and notification
 * identifiers, a short and a detailed message, and one resource. The resource class holds push
 * fields such as commits, repository and pusher side by side with comment and pull-request fields
 * such as status, refs, merge commits and reviewers, all in a single type. GitMessage has two
 * helpers that pull the first link out of its HTML or Markdown text by plain string searching.
 * Each helper returns an empty string when there is nothing to search.
 */
using System;
using System.Collections.Generic;

namespace QuareVex.Shared.Models.Azure
{
    public class CodePushedWebhookViewModel
    {
        public string SubscriptionId { get; set; }
        public string Id { get; set; }
        public string PublisherId { get; set; }
        public string EventType { get; set; }
        public string NotificationId { get; set; }
        public GitMessage Message { get; set; }
        public GitMessage DetailedMessage { get; set; }
        public GitResource Resource { get; set; }
        public DateTime CreatedDate { get; set; }
    }

    public class RefUpdate
    {
        public string Name { get; set; }
    }

    public class GitMessage
    {
        public string Text { get; set; }
        public string Markdown { get; set; }
        public string Html { get; set; }

        /// <summary>
        /// Returns the text between the first href=" and the next double quote. For Html containing
        /// href="x/y"&gt;push, the start index lands just past the six-character marker, and the
        /// length is the distance from there to the closing quote, giving x/y.
        /// </summary>
        public string GetLinkFromHtml()
        {
            if (string.IsNullOrEmpty(Html))
            {
                return "";
            }

            if (Html.IndexOf("href=\"") == -1)
            {
                return "";
            }

            return Html.Substring(Html.IndexOf("href=\"") + 6,
                Html.Substring(Html.IndexOf("href=\"") + 6).IndexOf("\""));
        }

        public string GetLinkFromMarkdown()
        {
            if (string.IsNullOrEmpty(Markdown))
            {
                return "";
            }

            if (Markdown.IndexOf("(https://") == -1)
            {
                return "";
            }

            try
            {
                // When no ") " follows, for example when the link ends the text, IndexOf gives -1
                // and Substring throws. The catch takes any exception and returns the fixed site
                // address instead.
                return Markdown.Substring(Markdown.IndexOf("https://"),
                    Markdown.Substring(Markdown.IndexOf("https://")).IndexOf(") "));
            }
            catch
            {
                //Easy way out..
                return "https://dev.azure.com";
            }
        }
    }


    public class GitCommit
    {
        public string CommitId { get; set; }
        public GitAuthor Author { get; set; }
        public GitAuthor Committer { get; set; }
        public string Comment { get; set; }
        public string Url { get; set; }
    }

    public class GitAuthor
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public DateTime Date { get; set; }
    }

    public class GitResource
    {
        /// <summary>
        /// Commits starts as an empty list, so a resource without commits can still be enumerated.
        /// Reviewers and RefUpdates get no such default and stay null until assigned.
        /// </summary>
        public GitResource()
        {
            Commits = new List<GitCommit>();
        }

        public List<GitCommit> Commits { get; set; }
        public GitRepository Repository { get; set; }
        public GitPushedBy PushedBy { get; set; }
        public GitAuthor Author { get; set; }
        public string PushId { get; set; }
        public DateTime Date { get; set; }
        public string Url { get; set; }


        //Comments
        public string Id { get; set; }
        public string ParentCommentId { get; set; }

        //Pull Requests
        public string PullRequestId { get; set; }
        public string Status { get; set; }

        public TfsUser CreatedBy { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }
        public string SourceRefName { get; set; }
        public string TargetRefName { get; set; }

        public string MergeStatus { get; set; }
        public string MergeId { get; set; }

        public string Content { get; set; }
        public GitCommit LastMergeSourceCommit { get; set; }

        public GitCommit LastMergeTargetCommit { get; set; }

        public GitCommit LastMergeCommit { get; set; }

        public List<GitReviewer> Reviewers { get; set; }

        public List<RefUpdate> RefUpdates { get; set; }

        public GitLink _links { get; set; }
    }

    public class GitLink
    {
        public GitHref Web { get; set; }

        public GitHref Statuses { get; set; }

        public GitHref Self { get; set; }
    }

    public class GitHref
    {
        public string Href { get; set; }
    }

    public class GitPushedBy
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string UniqueName { get; set; }
    }
}
