/*
 * Test-account helpers that grant or withdraw a single-use license by posting a license
 * modification contract to api/Test/ModifyAgentLicenses. Granting and removal share one method and
 * differ only by expiration date: a date a year ahead grants, and a date five minutes in the past
 * removes. Removal first reads the account's current licenses through the same endpoint and
 * returns without posting when the license is absent, so repeated removals make no further change.
 * Reading sends a contract with a null license list and returns the list the server fills in.
 */
using SelnoRix.WebPlatform.Services.Contracts.Licenses;
using SelnoRix.WebPlatform.Services.Contracts.Test;
using BrateRel.Shared.Core;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BrateRel.Shared.Web.SelnoRix
{
    public static class SelnoRixApiManagerTestControllerExtensions
    {
        /// <summary>
        /// An expiration one year from now lies in the future, so the shared method treats the call
        /// as a grant.
        /// </summary>
        public static Task AssignHaltDeleteAgronomicDataLicenseToTestAgentAccountAsync([NotNull] this ISelnoRixApiManager apiManager, int testAgentAccountId,
            CancellationToken cancellationToken)
        {
            return AssignOrRemoveSingleUseLicenseToTestAgentAccountAsync(
                apiManager, testAgentAccountId, "HaltDeleteAgronomicData", DateTime.UtcNow.AddYears(1), cancellationToken);
        }

        /// <summary>
        /// An expiration five minutes in the past selects the removal path.
        /// </summary>
        public static Task RemoveHaltDeleteAgronomicDataLicenseFromTestAgentAccountAsync([NotNull] this ISelnoRixApiManager apiManager, int testAgentAccountId,
            CancellationToken cancellationToken)
        {
            return
                AssignOrRemoveSingleUseLicenseToTestAgentAccountAsync(
                    apiManager, testAgentAccountId, "HaltDeleteAgronomicData", DateTime.UtcNow.AddMinutes(-5), cancellationToken);
        }

        [NotNull]
        private static async Task AssignOrRemoveSingleUseLicenseToTestAgentAccountAsync([NotNull] this ISelnoRixApiManager apiManager, int testAgentAccountId,
            [NotNull] string license, DateTime expirationDate, CancellationToken cancellationToken)
        {
            Guard.IsNotNull(apiManager, nameof(apiManager));
            Guard.IsNotDisposed(apiManager);
            // The license name must exactly match, by ordinal comparison, one of
            // CreateAccountContract's single-use licenses.
            Guard.IsTrue(
                CreateAccountContract.GetSingleUseLicenses()
                    .Any(x => x.EqualsOrdinal(license)),
                message: "Expecting a single use license.");

            TestAgentLicenseContract oldLicense = null;
            DateTime currentTime = DateTime.UtcNow;
            // Any past expiration counts as removal. currentTime is read once, so the same instant
            // serves both this comparison and the default activation date.
            if (expirationDate < currentTime)
            {
                //If we are removing the license, see if we already have a license to remove. This is so we can be idempotent with this call.
                oldLicense = (await apiManager.GetTestAgentAccountLicensesAsync(testAgentAccountId, cancellationToken))
                    .EmptyIfNull()
                    .FirstMaxByOrDefault(x => ((LicenseContract)x).ProductCode.EqualsOrdinalIgnoreCase(license));
                if (oldLicense == null)
                {
                    //We don't have the license (or we already removed it) no need to call DELETE again.
                    return;
                }
            }

            var content = new LicenseModificationContract
            {
                TestAgentAccountId = testAgentAccountId,
                LicensesToModify = new List<TestAgentLicenseContract>
                {
                    new TestAgentLicenseContract
                    {
                        // Removal keeps the existing license's activation date; a grant has no old
                        // license and activates five minutes before now.
                        ActivationDate = ((LicenseContract)oldLicense)?.ActivationDate ?? currentTime.AddMinutes(-5),
                        ProductCode = license,
                        SelnoRixLicenseId = int.MaxValue,
                        ExpirationDate = expirationDate
                    }
                }
            };

            await apiManager.ExecuteApiRequestAsync<LicenseModificationContract>("api/Test/ModifyAgentLicenses", HttpMethod.Post, content, cancellationToken);
        }

        /// <summary>
        /// Posts to the modification endpoint with LicensesToModify set to null and returns the
        /// list from the reply.
        /// </summary>
        public static async Task<List<TestAgentLicenseContract>> GetTestAgentAccountLicensesAsync([NotNull] this ISelnoRixApiManager apiManager, int testAgentAccountId,
            CancellationToken cancellationToken)
        {
            var content = new LicenseModificationContract
            {
                TestAgentAccountId = testAgentAccountId,
                LicensesToModify = null
            };

            content = (await apiManager.ExecuteApiRequestAsync<LicenseModificationContract>("api/Test/ModifyAgentLicenses", HttpMethod.Post, content, cancellationToken));
            return content.LicensesToModify;
        }
    }
}
