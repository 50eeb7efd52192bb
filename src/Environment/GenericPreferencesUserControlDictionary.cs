using System;

namespace Rendavan.Environment
{
}
