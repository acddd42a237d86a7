/*
 * Base for the API clients: holds the server base URI and a RequestService that is created on
 * first read unless one was assigned before.
 */
using System;
using dorrono.unity.Request;
using UnityEngine;

namespace Assets.Scripts.Api.Base
{
	public class BaseApi
	{
		RequestService _requestService = null;
		Uri _baseUrl = null;

		public BaseApi()
		{
		}

		public RequestService RequestService
		{
			get { return _requestService ?? (_requestService = new RequestService()); }
			set { _requestService = value; }
		}

		public Uri BaseUrl
		{
			get { return _baseUrl; }
			set { _baseUrl = value; }
		}

	}
}
