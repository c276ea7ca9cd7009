/*
 * Carries an email, a user id, the PersonalPubKey and CompanyPubKey strings and a ShareProblemEnum
 * action.
 */
using System;
using Enums;

namespace Shared.DataTypes
{
    public class KeyInstance
    {
        public string Email { get; set; }
        public string UserId { get; set; }
        public string PersonalPubKey { get; set; }
        public string CompanyPubKey { get; set; }
        public ShareProblemEnum Action { get; set; }
    }
}
