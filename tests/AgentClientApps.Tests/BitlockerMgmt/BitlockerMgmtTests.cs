using System.Collections.Generic;
using AgentUtil;
using BitlockerMgmt;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AgentClientApps.Tests.BitlockerMgmtTests
{
    public class BitlockerMgmtTests
    {
        [Fact]
        public void ThePolicyIsLoadedFromThePlainTemporaryFileWithDefaultsForMissingKeys()
        {
            using (TempFolder agent = new TempFolder())
            {
                // LoadJSON reads the policy under agentDirectoryPath, so that path must point at
                // the temp folder before loading.
                GlobalVariables.agentDirectoryPath = agent.Path;
                agent.File(@"BitLockerMgmt\data\policy.json_tmp", "{\"action\":1,\"policy_id\":12,\"drive_type\":3,\"password_grace_period\":0}");

                Policy policy = Policy.LoadJSON();

                Assert.Equal(1, policy.Action);
                Assert.Equal(12, policy.PolicyID);
                Assert.Equal(3, policy.DriveType);
                // A zero grace period is kept as given rather than replaced by a default.
                Assert.Equal(0, policy.PasswordGracePeriod);
                // The JSON has no recovery key expiry, so 30 is the default LoadJSON supplies.
                Assert.Equal(30, policy.RecoveryKeyExpiryPeriod);
            }
        }

        [Fact]
        public void AFailedCallIsRecordedOncePerActionWithItsLatestCode()
        {
            // A fresh BitLocker_Info, so errors recorded by other tests don't count toward Single
            // below.
            MainProgram.bitLockerInfo = new BitLocker_Info();

            MainProgram.SendErrorToServer(ErrorType.GetLockStatus, 0x80310000);
            MainProgram.SendErrorToServer(ErrorType.GetLockStatus, 5);

            // Both failures share one ErrorType, so they share one entry, and the second code
            // replaces the first.
            Assert.Single(MainProgram.bitLockerInfo.ErrorInfo);
            Assert.Equal(5u, MainProgram.bitLockerInfo.ErrorInfo[ErrorType.GetLockStatus].ErrorCode);
            Assert.Equal("FVE_E_OBJECT_LOCKED", ErrorCodes.GetErrorDescription(0x80310000));
            // A code with no known name is described by its hexadecimal text.
            Assert.Equal("0x80310001", ErrorCodes.GetErrorDescription(0x80310001));
        }

        [Fact]
        public void EachVolumesStatusBecomesOneJsonObject()
        {
            BitlockerHandler handler = new BitlockerHandler();
            DriveInformation volume = new DriveInformation { drive_letter = "C:", conversion_status = 1, encryption_percentage = 100 };
            volume.available_key_protectors.Add((uint)KeyProtectorType.TPM_Only);
            handler.DriveStatus = new Dictionary<string, DriveInformation> { { "C:", volume }, { "D:", new DriveInformation { drive_letter = "D:" } } };

            JArray json = handler.ConvertDriveStatusToJson();

            Assert.Equal(2, json.Count);
            Assert.Equal("C:", (string)json[0]["drive_letter"]);
            Assert.Equal(1, (int)json[0]["conversion_status"]);
            Assert.Equal(new JArray(1), json[0]["available_key_protectors"]);
            Assert.Equal(0, (int)json[1]["drive_type"]);
            Assert.Equal(-1, (int)json[1]["volume_type"]);
            Assert.Equal(2, (int)json[1]["protection_status"]);
        }
    }
}
