/*
 * Runs the login screen. Awake wires the buttons and the ID filter. Each OnEnable then either
 * tries an automatic login with an encrypted access key from PlayerPrefs or reveals the form
 * through a timed animation. A manual login checks the ID and password and posts them through
 * RequestManager; a key login posts the stored key instead. On success both paths store the
 * returned key encrypted, fill the drawer's name and nickname and set AppManager's login flag,
 * then follow a pending deep link or query the user's interests to pick the next screen. Update
 * adds Tab focus cycling and Return to submit.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Common.Log; 
using Ricimi;
using Lorleria.Http;
using System;
using DG.Tweening;

namespace Lorleria
{
	public class LogInScript : MonoBehaviour
	{
		public TextMeshProUGUI	textAppVersion;
		public GameObject		UIViewTop;
		public GameObject		UIViewMiddle;
		public GameObject		UIViewBottom;		
		public TMP_InputField	inputFieldID;
		public TMP_InputField	inputFieldPW;
		public GameObject       btnLogin;
		public GameObject       btnAutoLogin;
		public GameObject       objAutoLoginCheckOn;
		public CanvasGroup      CanvasGroupQuit;
		public GameObject		objBG;
		public GameObject		btnSignUp;		
		public TextMeshProUGUI	textPlaceholderID;
		public TextMeshProUGUI	textInputFieldID;
		public TextMeshProUGUI	textPlaceholderPW;
		public TextMeshProUGUI	textInputFieldPW;
		[SerializeField]private GameObject objBtnQuit;
		public CanvasGroup		canvasGroupContainer;
		
		
		/// <summary>
		/// Trimmed credentials copied in ClickLogIn; RequestLogin reads these fields rather than
		/// the inputs, so they must be set before it runs.
		/// </summary>
		string		userId;
		string		userPw;
		/// <summary>
		/// Mirrors the "bIsAutoLogin" preference. Failure handlers read it to decide whether to
		/// turn auto-login off and log out.
		/// </summary>
		bool		bIsAutoLogin;
		/// <summary>
		/// Grey used for the ID and PW text and placeholders while a field is not selected;
		/// assigned once in Awake.
		/// </summary>
		Color		colorDeseleted;
		
		void Awake()
		{
			btnLogin.GetComponent<Button>().onClick.AddListener(ClickLogIn);

			// A missing preference reads as 1, so auto-login starts switched on until the user
			// turns it off.
			bIsAutoLogin = PlayerPrefs.GetInt("bIsAutoLogin",1) == 1;
			
			btnAutoLogin.GetComponent<Button>().onClick.AddListener( () =>
			{
				AppManager.Instance.PlayEffect( "sound_studycommon_sfx_tab", 0.5f );

				// Each tap flips the flag, updates the check mark and saves 1 or 0, so the next
				// OnEnable reads the new choice.
				bIsAutoLogin = !bIsAutoLogin;
				objAutoLoginCheckOn.SetActive( bIsAutoLogin );
				PlayerPrefs.SetInt("bIsAutoLogin", bIsAutoLogin ? 1 : 0);
			});
			colorDeseleted = Extention.hexToColor( "#939598" );
			textAppVersion.text = string.Format( "Ver.{0}", Application.version );
			// All three panels start hidden; CoLoading reveals them later in stages.
			UIViewTop.SetActive( false );
			UIViewBottom.SetActive( false );
			UIViewMiddle.SetActive( false );
			// The quit button appears only in the Windows or macOS editor and standalone players.
			objBtnQuit.SetActive(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer );
			
			objBtnQuit.GetComponent<Button>().onClick.AddListener( () => 
				{
					AppManager.Instance.PlayEffect( "sound_common_button_default_in", 0.5f );
					// Only ButtonTwoClick quits the app; any other result just closes the popup.
					PopupManager.Instance.ShowPopup( this, ePopupType.AppQuitCancel, null, ( object sender, ePopupTypeResult  result ) =>
					{
						if( result == ePopupTypeResult.ButtonTwoClick )
							AppManager.Instance.AppQuit();
					});
				});	
			
			
			// Removes every character that is not an ASCII letter, a digit or one of the listed
			// symbols, so "ab c" becomes "abc". Filtering an already clean string changes nothing,
			// so writing the result back settles after one pass.
			inputFieldID.onValueChanged.AddListener((word) => inputFieldID.text =  System.Text.RegularExpressions.Regex.Replace(word, @"[^0-9a-zA-Z#?!@$%^&*-]", ""));
		}
		
		/// <summary>
		/// Staged reveal: after 0.75 s the top and bottom panels appear, after another 0.4 s the
		/// middle panel, and the sign-up button shows only when signupUrl is set. On devices that
		/// are neither phone nor tablet, the quit group is made transparent and fades in over 0.3 s
		/// after a further 0.4 s, about 1.85 s in all.
		/// </summary>
		IEnumerator CoLoading()
		{
			yield return new WaitForSeconds( 0.75f );
			UIViewTop.SetActive( true );
			UIViewBottom.SetActive( true );
			yield return new WaitForSeconds( 0.4f );
			UIViewMiddle.SetActive( true );
			btnSignUp.SetActive( !string.IsNullOrEmpty( AppManager.Instance.signupUrl ) );

			if( !AppManager.Instance.bIsMobilePhone && !AppManager.Instance.bIsMobileTablet )
			{
				CanvasGroupQuit.alpha = 0.0f;
				
				yield return new WaitForSeconds( 0.4f );
				CanvasGroupQuit.DOFade( 1.0f , 0.3f );
			}
		}
		
		/// <summary>
		/// Runs every time the screen is shown. The password is cleared first, and nothing else
		/// happens until AppManager reports loading complete.
		/// </summary>
		void OnEnable()
		{
			objBG.SetActive(true);
			
			ClearInputField();
			if( !AppManager.Instance.bIsLoadingComplete )
				return;

			
			AppManager.Instance.SetCurrentScreen( eScreenType.Login );
			// Read again because the toggle may have changed the preference since Awake.
			bIsAutoLogin = PlayerPrefs.GetInt("bIsAutoLogin",1) == 1;
			objAutoLoginCheckOn.SetActive( bIsAutoLogin );
			Debug.Log ("bIsAutoLogin " + bIsAutoLogin);
			
			if( bIsAutoLogin )
			{
				// The stored key is encrypted. Only a non-empty decrypted key starts a key login,
				// and that path returns without revealing the form. A missing key, an empty
				// decryption result and auto-login being off all hide the spinner and run
				// CoLoading.
				string accessKey = PlayerPrefs.GetString( "accessKey", "");
				if( !string.IsNullOrEmpty( accessKey ) )
				{
					string key = AES256Cipher.AES_decrypt(accessKey, "YOUR_AES_KEY_HERE");
					if( !string.IsNullOrEmpty( key ) )
					{
						RequestLoginKey ( key );
						return;
					}
					else
					{
						AppManager.Instance.EnableSpinnerUI(false);
						StartCoroutine(CoLoading());	

					}
				}
				else
				{
					AppManager.Instance.EnableSpinnerUI(false);
					StartCoroutine(CoLoading());	

				}
			}
			else
			{
				AppManager.Instance.EnableSpinnerUI(false);
				StartCoroutine(CoLoading());	

			}
		}
		
		/// <summary>
		/// Before loading completes the background stays visible even when this object is disabled.
		/// </summary>
		void OnDisable()
		{
			if( !AppManager.Instance.bIsLoadingComplete )
				return;
			
			objBG.SetActive(false);
		}

		/// <summary>
		/// Selected fields show their typed text and placeholder in black; deselected ones switch
		/// back to colorDeseleted.
		/// </summary>
		public void OnSelectedInputFieldID( bool bSelected )
		{
			if( bSelected )
			{
				textInputFieldID.color = Color.black;
				textPlaceholderID.color = Color.black;
			}
			else
			{
				textInputFieldID.color = colorDeseleted;
				textPlaceholderID.color = colorDeseleted;
			}
		}

		/// <summary>
		/// Same colouring as the ID handler, applied to the password field.
		/// </summary>
		public void OnSelectedInputFieldPW( bool bSelected )
		{
			if( bSelected )
			{
				textInputFieldPW.color = Color.black;
				textPlaceholderPW.color = Color.black;
			}
			else
			{
				textInputFieldPW.color = colorDeseleted;
				textPlaceholderPW.color = colorDeseleted;
			}
		}

		/// <summary>
		/// Whitespace-only input counts as empty. The ID is checked first, so when both fields are
		/// blank only the ID error popup appears.
		/// </summary>
		public void ClickLogIn()
		{
			if( string.IsNullOrEmpty( inputFieldID.text.Trim()) )
			{
				PopupManager.Instance.ShowPopup(	this, 
					ePopupType.ErrorLoginUserID, "" , null, null );	
				return;
			}

			if( string.IsNullOrEmpty( inputFieldPW.text.Trim()) )
			{
				PopupManager.Instance.ShowPopup(this, 
					ePopupType.ErrorLoginPWD, "" , null, null );	
				return;
			}

			
			// Values are stored trimmed, so " bob " is sent as "bob".
			userId = inputFieldID.text.Trim();
			userPw = inputFieldPW.text.Trim();
			RequestLogin();
		}
	
		/// <summary>
		/// Uses the configured findIdUrl, or a fixed account page when it is empty. The address is
		/// kept in webviewUrl and opened outside the app.
		/// </summary>
		public void ClickFindUserId()
		{		
			AppManager.Instance.webviewUrl = string.IsNullOrEmpty( AppManager.Instance.findIdUrl ) ? "https://account.example/common/findid?callback=http://mypage.example" : AppManager.Instance.findIdUrl;
			Application.OpenURL( AppManager.Instance.webviewUrl );
		}
		
		public void ClickFindPwd()
		{
			AppManager.Instance.webviewUrl = string.IsNullOrEmpty( AppManager.Instance.findPwUrl ) ? "https://account.example/common/findpw?callback=http://mypage.example" : AppManager.Instance.findPwUrl;		
			Application.OpenURL( AppManager.Instance.webviewUrl );
		}
		
		/// <summary>
		/// No fallback here. CoLoading hides the sign-up button when signupUrl is empty.
		/// </summary>
		public void ClickSignUp()
		{
			AppManager.Instance.webviewUrl = AppManager.Instance.signupUrl;			
			Application.OpenURL( AppManager.Instance.webviewUrl );
		}
		
		/// <summary>
		/// Only the password is wiped; the ID stays so the user can retry.
		/// </summary>
		void ClearInputField()
		{
			inputFieldPW.text = "";
		}
		
		public void RequestLogin()
		{
			AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);

			// The request carries fresh app and device info plus the id and pw taken from userId
			// and userPw.
			RequestDao requestDao = new RequestDao();

            requestDao.appInfo = new AppInfoDao();
			requestDao.deviceInfo = new DeviceInfoDao();

			requestDao.account = new RequestAccountDao();
			RequestAccountDao accountDao = requestDao.account;
			accountDao.id = userId;
			accountDao.pw = userPw;

			RequestManager.Instance.doPost(Constants.LoginURL,requestDao, 
				( res, responseDao ) => 
				{
					// The response is kept on RequestManager because the interest query below
					// reads the access key back from it.
					RequestManager.Instance.responseLoginDao = responseDao;
					RequestManager.Instance.responseLoginDao.account.accessKey = responseDao.accessKey;	
					ResultDao resultDao = responseDao.result;
					
					Debug.Log("<color=green>result message </color> : " + resultDao.message);
					Debug.Log("<color=green>result resultCode</color> : " + resultDao.resultCode);
					Debug.Log("<color=green>result code</color> : " + resultDao.code);
					
					if ( ResultDao.IsSucess( resultDao ) )
					{
						// Stored encrypted so the next OnEnable can log in automatically.
						string accessKey = AES256Cipher.AES_encrypt(responseDao.accessKey, "YOUR_AES_KEY_HERE");
						
						PlayerPrefs.SetString( "accessKey", accessKey );
						string userId = AES256Cipher.AES_encrypt("userId", "YOUR_AES_KEY_HERE");
						
						AppManager.Instance.objDrawer.GetComponent<DrawerScript>().textName.text 	= responseDao.user.name;
						AppManager.Instance.objDrawer.GetComponent<DrawerScript>().textID.text	  	= responseDao.user.nick;
						
						AppManager.Instance.bIsLogin = true;

						// A pending deep link takes priority over the interest check. Links
						// containing "search" use the text after the first "?" as a lower-cased
						// course name, search with index 0 and return without touching
						// deeplinkURL.
						if( !string.IsNullOrEmpty( AppManager.Instance.deeplinkURL ) && !Constants.bIsSkipDeepLink)
						{



							if( AppManager.Instance.deeplinkURL.Contains("search"))
							{
								string[] sep = { "?" };
								string _courseName = AppManager.Instance.deeplinkURL.Split(sep,System.StringSplitOptions.None)[1];

								Debug.Log(" deeplinkURL _courseName " + _courseName);

								if(!string.IsNullOrEmpty(_courseName))
								{	
									AppManager.Instance.selectCourseName = _courseName.ToLower();
									AppManager.Instance.objDrawer.GetComponent<DrawerScript>().ClickSearch(0);
								}
								return;
							}
							
							
							Debug.Log("deeplinkURL " + AppManager.Instance.deeplinkURL);
							
							AppManager.Instance.selectedBookItemDao = new BookItemDao();
							string [] separator  = { "?" };
							// The ISBN is the text after the first "?", cut at the first "&". For
							// example, "book?9781234&x=1" gives "9781234".
							string isbn = AppManager.Instance.deeplinkURL.Split( separator, StringSplitOptions.None)[1];
							
							if(isbn.Contains("&"))
							{
								string [] separator2  = { "&" };
								isbn = isbn.Split( separator2, StringSplitOptions.None)[0];
							}
							
							// The link is cleared here so a later login does not follow it again.
							AppManager.Instance.deeplinkURL = "";
							Debug.Log("AFTER deeplinkURL " + AppManager.Instance.deeplinkURL);
							
							
							if(string.IsNullOrEmpty(isbn) )
							{
								AppManager.Instance.GoToScreen( eScreenType.Main );
								return;
							}
							
							// Exact ISBN match in bookList. When found, the topic index is looked
							// up by case-insensitive name and stored as position plus one, so the
							// third topic gives 3. If no topic matches, indexTopic keeps its
							// previous value.
							int _bookIdx = AppManager.Instance.bookList.FindIndex( book => book.isbn.Equals(isbn) );
							Debug.Log("_bookIdx " + _bookIdx);
							if(_bookIdx != -1)
							{
								AppManager.Instance.selectSeriesName = AppManager.Instance.bookList[_bookIdx].seriesName.ToLower();
								Debug.Log("title "+AppManager.Instance.bookList[_bookIdx].title);
								Debug.Log("selectSeriesName "+AppManager.Instance.selectSeriesName);
								Debug.Log("topicName "+AppManager.Instance.bookList[_bookIdx].topicName);
								string topicName = AppManager.Instance.bookList[_bookIdx].topicName.ToLower();
								
								for(int i = 0; i < AppManager.Instance.topicList.Count; i++)
								{
									if( AppManager.Instance.topicList[i].name.ToLower().Equals(topicName)  )
									{
										AppManager.Instance.indexTopic = i + 1;
										break;
									}
										
								}
								
								AppManager.Instance.objDrawer.GetComponent<DrawerScript>().ClickSearch(AppManager.Instance.indexTopic);
							}
							
							// The detail popup opens for the ISBN even when no book in bookList
							// matched.
							AppManager.Instance.selectedBookItemDao.isbn = isbn;
							AppManager.Instance.ShowBookDetailPopup();
						}
						else
						{
							// With no deep link, the interest list decides the screen: any entry
							// with check other than 0 leads to Main, none leads to SelectTopics. A
							// failed result leaves the screen unchanged.
							RequestDao requestDao1 = new RequestDao();
							requestDao1.accessKey	  = RequestManager.Instance.responseLoginDao.account.accessKey;
							RequestManager.Instance.doPost( Constants.urlInterestGet, requestDao1, 
								( _res, _responseDao ) => 
								{
									if ( ResultDao.IsSucess( _responseDao.result ) )
									{
										int cnt = 0;
										foreach(InterestDao dao in _responseDao.interestList)
										{
											if(dao.check != 0)
												cnt++;
										}
										if(cnt != 0)
											AppManager.Instance.GoToScreen( eScreenType.Main );
										else
											AppManager.Instance.GoToScreen( eScreenType.SelectTopics );
									}
								},
								null
							);
						}
					}
					else
					{
						Debug.Log("<color=red> ResultDao.IsSucess</color> : " + resultDao.code);

						// While auto-login is on and a stored key exists, the flag is turned off
						// for this session only (the preference is not written), the password is
						// cleared and AppManager logs out.
						if(bIsAutoLogin )
						{
							if(!string.IsNullOrEmpty( PlayerPrefs.GetString( "accessKey", "")) )
							{
								bIsAutoLogin = false;
								ClearInputField();
								AppManager.Instance.LogOut();
							}
						}
						
						// Code "010004" in either resultCode or code also clears the password.
						if ( resultDao.resultCode == "010004" || resultDao.code == "010004") 
						{
							ClearInputField();
						}
					}
				},
				( req, res ) => 
				{
				} 
				
			);
		}
		
		void Update()
		{
			// Tab is ignored while the login button is hidden. Otherwise it moves focus from ID to
			// PW and from PW back to ID.
			if( Input.GetKeyDown(KeyCode.Tab))
			{
				if( !btnLogin.activeSelf )
					return;
				
				if( !inputFieldID.isFocused && !inputFieldID.isFocused )
				{
					inputFieldID.Select();
					inputFieldID.ActivateInputField();
				}
				else if( inputFieldID.isFocused )
				{
					inputFieldPW.Select();
					inputFieldPW.ActivateInputField();
				}
				else if( inputFieldPW.isFocused )
				{
					inputFieldID.Select();
					inputFieldID.ActivateInputField();
				}
			}
			else if( Input.GetKeyDown(KeyCode.Return))
			{

				if(!btnLogin.activeSelf )
					return;
				
				// An open popup is closed first, so Return dismisses an error message instead of
				// submitting again.
				if( PopupManager.Instance.CheckShowPopup() )
				{
					PopupManager.Instance.ClosePopup ();
					return;
				}
				
				// Submits only when both fields hold non-blank text; ClickLogIn's error popups are
				// not shown from this key.
				if(!string.IsNullOrEmpty(inputFieldID.text.Trim()) && !string.IsNullOrEmpty(inputFieldPW.text.Trim()))
					ClickLogIn();
			}
		}
		
		
		/// <summary>
		/// Same confirm-and-quit flow as the quit button listener, without the click sound.
		/// </summary>
		public void ClickQuit()
		{
			PopupManager.Instance.ShowPopup(this, ePopupType.AppQuitCancel, null, (object sender, ePopupTypeResult result) =>
			{
					if (result == ePopupTypeResult.ButtonTwoClick)
						AppManager.Instance.AppQuit();
			});
		}
		

		/// <summary>
		/// Exchanges a stored access key for a session. It follows the same success flow as
		/// RequestLogin, including deep links and the interest check.
		/// </summary>
		public void RequestLoginKey( string _accessKey )
		{
			
			RequestDao requestDao = new RequestDao();
			requestDao.accessKey = _accessKey;
			
			RequestManager.Instance.doPost(Constants.LoginKeyURL,requestDao, 
			                                     ( res, responseDao ) => 
			                                     {
						RequestManager.Instance.responseLoginDao = responseDao;
						// account is replaced with a new AccountDao before the key is copied onto
						// it.
						RequestManager.Instance.responseLoginDao.account		= new AccountDao();
						RequestManager.Instance.responseLoginDao.account.accessKey	= responseDao.accessKey;	
						ResultDao resultDao = responseDao.result;

						Debug.Log("<color=green>result resultMsg </color> : " + resultDao.message);
						Debug.Log("<color=green>result resultCode</color> : " + resultDao.resultCode);
						
						if ( ResultDao.IsSucess( resultDao ) )
						{					
							string accessKey = AES256Cipher.AES_encrypt(responseDao.accessKey, "YOUR_AES_KEY_HERE");
							PlayerPrefs.SetString( "accessKey", accessKey );
							AppManager.Instance.objDrawer.GetComponent<DrawerScript>().textName.text 	= responseDao.user.name;
							AppManager.Instance.objDrawer.GetComponent<DrawerScript>().textID.text	  	= responseDao.user.nick;
							
							// Resets the shared flag to false, so the deep-link check that follows
							// depends only on deeplinkURL.
							Constants.bIsSkipDeepLink = false;
							AppManager.Instance.bIsLogin = true;
							if( !string.IsNullOrEmpty( AppManager.Instance.deeplinkURL ) && !Constants.bIsSkipDeepLink )
							{
								
								if( AppManager.Instance.deeplinkURL.Contains("search"))
								{
									string[] sep = { "?" };
									string _courseName = AppManager.Instance.deeplinkURL.Split(sep,System.StringSplitOptions.None)[1];
									Debug.Log(" deeplinkURL _courseName " + _courseName);
									if(!string.IsNullOrEmpty(_courseName))
									{	
										AppManager.Instance.selectCourseName = _courseName.ToLower();
										AppManager.Instance.objDrawer.GetComponent<DrawerScript>().ClickSearch(0);
									}
									return;
								}
								
								Debug.Log("deeplinkURL " + AppManager.Instance.deeplinkURL);
								
								AppManager.Instance.selectedBookItemDao = new BookItemDao();
								string [] separator  = { "?" };
								string isbn = AppManager.Instance.deeplinkURL.Split( separator, StringSplitOptions.None)[1];
								
								if(isbn.Contains("&"))
								{
									string [] separator2  = { "&" };
									isbn = isbn.Split( separator2, StringSplitOptions.None)[0];
								}
								
								AppManager.Instance.deeplinkURL = "";
								Debug.Log("AFTER deeplinkURL " + AppManager.Instance.deeplinkURL);
								
								
								if(string.IsNullOrEmpty(isbn) )
								{
									AppManager.Instance.GoToScreen( eScreenType.Main );
									return;
								}
								
								int _bookIdx = AppManager.Instance.bookList.FindIndex( book => book.isbn.Equals(isbn) );
								Debug.Log("_bookIdx " + _bookIdx);
								if(_bookIdx != -1)
								{
									AppManager.Instance.selectSeriesName = AppManager.Instance.bookList[_bookIdx].seriesName.ToLower();
									Debug.Log("title "+AppManager.Instance.bookList[_bookIdx].title);
									Debug.Log("selectSeriesName "+AppManager.Instance.selectSeriesName);
									Debug.Log("topicName "+AppManager.Instance.bookList[_bookIdx].topicName);
									string topicName = AppManager.Instance.bookList[_bookIdx].topicName.ToLower();
									
									for(int i = 0; i < AppManager.Instance.topicList.Count; i++)
									{
										if( AppManager.Instance.topicList[i].name.ToLower().Equals(topicName)  )
										{
											AppManager.Instance.indexTopic = i + 1;
											break;
										}
											
									}
									
									AppManager.Instance.objDrawer.GetComponent<DrawerScript>().ClickSearch(AppManager.Instance.indexTopic);
								}
								
								AppManager.Instance.selectedBookItemDao.isbn = isbn;
								AppManager.Instance.ShowBookDetailPopup();
							}
							else
							{
								// Like the manual path: any checked interest leads to Main, none
								// to SelectTopics, and a failed result leaves the screen
								// unchanged.
								RequestDao requestDao1 = new RequestDao();
								requestDao1.accessKey	  = RequestManager.Instance.responseLoginDao.account.accessKey;
								RequestManager.Instance.doPost( Constants.urlInterestGet, requestDao1, 
									( _res, _responseDao ) => 
									{
										if ( ResultDao.IsSucess( _responseDao.result ) )
										{
											int cnt = 0;
											foreach(InterestDao dao in _responseDao.interestList)
											{
												if(dao.check != 0)
													cnt++;
											}
											if(cnt != 0)
												AppManager.Instance.GoToScreen( eScreenType.Main );
											else
												AppManager.Instance.GoToScreen( eScreenType.SelectTopics );
										}
									},
									null
								);
							}
						}
						else
						{
							// Unlike RequestLogin, this path does not check for a stored key, so
							// any failure with auto-login on logs out. Only resultCode is compared
							// with "010004".
							if(bIsAutoLogin)
							{
								bIsAutoLogin = false;
								ClearInputField();
								AppManager.Instance.LogOut();
							}
							if ( resultDao.resultCode == "010004") 
							{
								ClearInputField();
							}
						}
					},
					( req, res ) => 
					{
					} 
					
				);
		}
	}	
}
