/*
 * Defines the strongly typed settings tree and builds it from configuration. Create picks a base
 * directory, layers appsettings.json, the environment-specific appsettings file and environment
 * variables, then binds the result onto AppSettings. Binding matches property names to
 * configuration keys, so the sections must be named ConnectionStrings, App, Twilio, Sendgrid,
 * FileService, QuickbooksSettings, Stripe, DevOps, RaygunSettings and Google. The nested settings
 * classes only hold values, except SendgridSettings, which also splits comma-delimited strings
 * into lists.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Mindscape.Raygun4Net;
using Microsoft.Extensions.Configuration;

namespace QuareVex.Shared.Config.Settings
{
	public class AppSettings
	{
		public ConnectionStringSettings ConnectionStrings { get; set; }

		public AppSpecificSettings App { get; set; }

		public TwilioSettings Twilio { get; set; }

		public SendgridSettings Sendgrid { get; set; }

		public FileServiceSettings FileService { get; set; }

		public QuickbooksSettings QuickbooksSettings { get; set; }

		public StripeSettings Stripe { get; set; }

		public DevOpsSettings DevOps { get; set; }

		public RaygunSettings RaygunSettings { get; set; }
		public GoogleSettings Google { get; set; }

		/// <summary>
		/// If useApiDirectory is true the directory search always runs, if false it never runs, and
		/// if null it runs only in Development. An unset ASPNETCORE_ENVIRONMENT counts as
		/// Development.
		/// </summary>
		public static AppSettings Create(bool? useApiDirectory = null)
		{
			string environmentName = System.Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT") ?? "Development";

			var builder = new ConfigurationBuilder();

			// Use the API directory if a) the param is explicitly specified or b) we are in local Development
			if (useApiDirectory ?? environmentName == "Development")
			{
				// The AppSettings files are not in the local directory but in the API project,
				// so search up the directory hierarchy for the folder that contains the API project.
				string searchDir = "Spark.Server";
				// The walk starts at the process's current directory and checks each ancestor's
				// child folders by exact name. If none matches, dirInfo ends as null and no base
				// path is set.
				DirectoryInfo dirInfo = new DirectoryInfo(Directory.GetCurrentDirectory());

				// Walk up the hierarchy until a directory is found that contains the API project directory
				while (dirInfo != null && !dirInfo.GetDirectories().Any(m => m.Name == searchDir))
					dirInfo = dirInfo.Parent;

				if (dirInfo != null)
				{
					var dir = Path.Combine(dirInfo.FullName, searchDir);
					builder.SetBasePath(dir);
				}
			}

			// Later sources override earlier ones, so an environment variable beats both files and
			// the environment file beats appsettings.json. Both files are optional, so a missing
			// one raises no error, and only the base file is watched for changes.
			builder
				.AddJsonFile("appsettings.json", optional: true, reloadOnChange: true)
				.AddJsonFile($"appsettings.{environmentName}.json", optional: true)
				.AddEnvironmentVariables();

			var configuration = builder.Build();
			AppSettings appSettings = configuration.Get<AppSettings>();
			return appSettings;
		}
	}


	public class AppSpecificSettings
	{
		public string IdentityServerIssuer { get; set; }
		public string[] CorsAllowedUrls { get; set; }
		public string AESKey { get; set; }
    }

	public class ClientAppSettings
	{
		public RaygunSettings RaygunSettings { get; set; }
    }

    public class ConnectionStringSettings
    {
        public string DefaultConnection { get; set; }
	}

	public class DbLoggerOptions
	{
		/// <summary>
		/// The init accessors let these values be set only during object initialization.
		/// </summary>
		public string ConnectionString { get; init; }
		public string[] LogFields { get; init; }
		public string LogTable { get; init; }
	}

	public class DevOpsSettings
	{
		public string ClientSecret { get; set; }
		public string AppId { get; set; }
		public string AppSecret { get; set; }
		public string AuthorizeUrl { get; set; }
		public string AccessTokenUrl { get; set; }
		public string AuthorizedScopes { get; set; }
	}

	public class FileServiceSettings
	{
		public string AzureStorageConnection { get; set; }
	}

	public class GoogleSettings
	{
		/// <summary>
		/// Required members must be set in any object initializer that creates these classes in
		/// code.
		/// </summary>
		public required string ClientId { get; set; }
		public required string ClientSecret { get; set; }
		public required string RedirectUrl { get; set; }
		public required string CaptchaSecret { get; set; }

	}

	public class QuickbooksSettings
	{
		public required string ClientId { get; set; }
		public required string ClientSecret { get; set; }
		public required string RedirectUrl { get; set; }
		public required string AppEnvironment { get; set; }
	}

	public class SendgridSettings
	{
		public string ApiKey { get; set; }
		public string WebhookPublicKey { get; set; }
		public string DynamicTemplateId { get; set; }

		#region External Links for Dynamic Template

		public string HeaderLogoImageUrl { get; set; }
		#endregion

		public static class EmailNames
		{
			public const string Testing = "Testing";
		}

		public string BusinessName { get; set; }
		public string HangfireSchema { get; set; }

		public string BusinessAddress { get; set; }
		
		public string BusinessPhone { get; set; }

		public string InternalToBusinessEmail { get; set; }

		/// <summary>
		/// NOTE: Comma delimited for multiples!
		/// </summary>
		public string BCCForTesting { get; set; }

		public List<string> BCCForTestingList => BCCForTesting.Split(',').ToList();

		/// <summary>
		/// NOTE: Comma delimited for multiples!
		/// </summary>
		public string Whitelist { get; set; }
		/// <summary>
		/// Built the same way as BCCForTestingList, so each read returns a new untrimmed list.
		/// </summary>
		public List<string> WhitelistList => Whitelist.Split(',').ToList();

		public bool EnableSendingToExternalEmails { get; set; }

		public string FromBusinessEmail { get; set; }
		public string ToBusinessEmail { get; set; }
		public long UnsubscribeGroupId { get; set; }
		public int DaysOfEmailActivityRetention { get; set; }

		public class ExternalLink
		{
			public string Url { get; set; }
			public string ImageUrl { get; set; }
		}
	}

	public class StripeSettings
	{
		public string ApiKey { get; set; }
		public string WebhookSecret { get; set; }

		public string ProductId { get; set; }
    }
}
