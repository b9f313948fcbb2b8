/*
 * Holds the mobile number and verification code that a registration view binds to, and reports
 * per-field error text through IDataErrorInfo. The indexer and the parameterless IsValid both use
 * IsValid(string), so bound views and callers share one set of checks.
 */
using Zenmetra.BLL;
using Zenmetra.Models;
using System.Text.RegularExpressions;

namespace Zenmetra.ViewModels
{
	public class RegisterActivity : DevExpress.Mvvm.ViewModelBase,System.ComponentModel.IDataErrorInfo
	{
		private string _Mobile;
		/// <summary>
		/// 手机号码
		/// </summary>
		public string Mobile
		{
			get { return _Mobile; }
			set
			{
				// Only a real change raises a notification, so assigning the same value again does
				// not.
				if (_Mobile != value)
				{
					_Mobile = value;
					RaisePropertyChanged("Mobile");
				}
			}
		}






		private string _VerifyCode;

		/// <summary>
		/// 验证码
		/// </summary>
		public string VerifyCode
		{
			get { return _VerifyCode; }
			set
			{
				if (_VerifyCode != value)
				{
					_VerifyCode = value;
					RaisePropertyChanged("VerifyCode");
				}
			}
		}

		/// <summary>
		/// 身份验证的属性
		/// </summary>
		public string Error { get { return null; } }

		/// <summary>
		/// 索引器验证的属性
		/// </summary>
		public string this[string propertyName]
		{
			get
			{
				// A null result means no error, including for any property name other than Mobile
				// or VerifyCode.
				return this.IsValid(propertyName);
			}
		}


		public bool IsValid()
		{
			// True only when both fields pass, so a valid number with an empty code still fails.
			return string.IsNullOrEmpty(IsValid("Mobile")) && string.IsNullOrEmpty(IsValid("VerifyCode"));
		}

        /// <summary>
        /// 不使用工具验证类库，自己写错误信息
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
		public string IsValid(string propertyName)
		{
			string result = null;

			switch (propertyName)
			{
				case "Mobile":
					// Checks run in order and return only the first failing message; a 10-digit
					// number stops at the length check before the pattern runs.
					if (string.IsNullOrWhiteSpace(this.Mobile))
						result = "手机号码不能为空";
					else if (Mobile.Length != 11)
						result = "手机号码的格式不正确";
					else
					{
						bool match = Regex.IsMatch(Mobile, @"^1[3|4|5|8][0-9]\d{4,8}$");

						if (match == false)
							result = "手机号码的格式不正确";
					}
					break;
				case "VerifyCode":
					if (string.IsNullOrWhiteSpace(this.VerifyCode))
						result = "验证码不能为空";
					else if (VerifyCode.Length != 6)
						result = "验证码获取不正确";
					else
					{
						bool match = Regex.IsMatch(VerifyCode, @"[\d{6}]");
						if (match == false)
						{
							result = "验证码获取不正确";
						}
					}
					break;
			}
			return result;
		}



		public RegisterActivity() : base() { }
	}
}
